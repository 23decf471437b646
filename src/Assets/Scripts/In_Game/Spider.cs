/*
 * Controls one spider made of a physics body and a separate visual model, found by child name in
 * Awake, plus web bones, fur and boost particles. Other code moves and pins the spider through the
 * body accessors, drives the two webs through their end bones and spends or restores swing energy
 * via the shared attribute. During play mode each frame restores energy and measures speed from
 * the body's movement. It then feeds the swing state from the mouse click collider and that speed
 * into both animators, and shows the boost particles only while swinging.
 */
using UnityEngine;

public class Spider : MonoBehaviour
{
    // manager variable
    private MainGameManager mainGameManager;
    private SceneManager_InGame sceneManager_InGame;
    private MouseClickTriggering mouseClickCollider;

    public Transform accessoryNode;

    // variables
    public float animatorSpeedPerSpiderSpeed; // used for adjusting animator speed depending on movement speed
    private float spiderMovementSpeed;
    private Transform spiderPhysicalBody;
    private Transform spiderModel;
    private Transform spiderFur; // fur with boost particles
    private Transform spiderB_Body;
    private Rigidbody spiderRigidBody;
    private Transform spiderWebStart;
    private Transform spiderWebEnd;
    private Transform spiderWeb2Start;
    private Transform spiderWeb2End;
    private Animator spiderHeadAnimator;
    private Animator spiderLegsAnimator;
    private Transform furBoostParticles;

    /// <summary>
    /// Current and maximum swing energy live in this attribute; the energy methods below only
    /// forward to it.
    /// </summary>
    public ValueAttributeUtil remainingSwingEnergryAttribute;
    private float remainingSwingEnergry;

    // speed
    private Vector3 spiderLastPosition;

    private void Awake()
    {
        mainGameManager = MainGameManager.GetMainGameManager();

        spiderPhysicalBody = transform.Find("SpiderPhysicalBody");
        spiderRigidBody = spiderPhysicalBody.GetComponent<Rigidbody>();
        spiderModel = transform.Find("SpiderModel");
        spiderHeadAnimator = spiderModel.Find("SpiderHead").GetComponent<Animator>();
        spiderLegsAnimator = spiderModel.Find("SpiderLegs").GetComponent<Animator>();
        // The web root is searched for anywhere under this object and then narrowed to its
        // b_webstart bone; b_webend is a child of that bone.
        spiderWebStart = GameObjectSelectorUtil.FindGameObjectInHierarchy(transform, "web").transform;
        spiderWebStart = spiderWebStart.Find("b_webstart");
        spiderWebEnd = spiderWebStart.Find("b_webend");
        spiderWeb2Start = spiderModel.transform.Find("web2");
        // The second web is optional; without a web2 child under the model, spiderWeb2End stays
        // unset and the Web2 methods have nothing to act on.
        if (spiderWeb2Start != null)
        {
            spiderWeb2Start = spiderWeb2Start.Find("b_webstart");
            spiderWeb2End = spiderWeb2Start.Find("b_webend");
        }
        spiderB_Body = spiderModel.Find("SpiderHead").Find("b_base").Find("b_body");
        spiderFur = transform.Find("SpiderFur");
        furBoostParticles = spiderFur.Find("Particles");

        sceneManager_InGame = SceneManager_InGame.GetSceneManager();
        // This collider supplies every swing, fall, shoot and scoop state this class reads.
        mouseClickCollider = GameObjectSelectorUtil.FindGameObjectInHierarchy(sceneManager_InGame,"MouseClickCollider").GetComponent<MouseClickTriggering>();
    }

    private void Update()
    {
        if (mainGameManager.GetGameService().GetPlayMode())
        {
            UpdateEnergy();
            // Speed is computed before AnimateSpider so the animators get this frame's value.
            CalculateSpiderSpeed();
            AnimateSpider();
            DrawBoost();
        }
    }

    public void PositionSpiderModel(Vector3 aPosition)
    {
        spiderModel.position = aPosition;
        // The model copies the body's rotation but takes its position from the caller.
        spiderModel.rotation = spiderPhysicalBody.rotation;
    }

    // position the fur so it is not centered (quick fix to comply with UI cam)
    public void PositionFurCoordinate()
    {
        spiderFur.position = new Vector3(spiderB_Body.position.x, spiderB_Body.position.y, spiderB_Body.position.z + 0.35f);
        // Rotate is relative, so each call adds to the fur's current rotation instead of setting
        // it.
        spiderFur.Rotate(spiderB_Body.rotation.z, 0, 0);
    }

    public Transform GetSpiderPhysicalBody()
    {
        return spiderPhysicalBody;
    }

    public void CalculateSpiderSpeedFixed()
    {
        // Uses the physics step length, so it suits calls from fixed-step code. Both speed methods
        // share spiderLastPosition, so calling both in one frame leaves the second seeing only the
        // movement since the first.
        spiderMovementSpeed = Vector3.Distance(spiderPhysicalBody.transform.position, spiderLastPosition) / Time.fixedDeltaTime * 0.02f;
        spiderLastPosition = spiderPhysicalBody.transform.position;
    }

    public void CalculateSpiderSpeed()
    {
        // Speed is displacement per second scaled by 0.02: moving 0.1 units in a 0.02 s frame
        // gives 5 per second, stored as 0.1. The last position starts at zero, so the first call
        // measures the distance from the origin.
        spiderMovementSpeed = Vector3.Distance(spiderPhysicalBody.transform.position, spiderLastPosition) / Time.deltaTime * 0.02f;
        spiderLastPosition = spiderPhysicalBody.transform.position;
    }

    private void UpdateEnergy()
    {
        // Restores (restorationRate plus extra restoration) hundredths of energy per second: a
        // rate of 5 with 1 extra adds 0.06 each second.
        IncreaseSwingEnergy ((Time.deltaTime / 100.0f) * (mainGameManager.GetPlayerDataService().restorationRate + mainGameManager.GetSpiderService().GetExtraRestoration()));
    }

    public void InitializeMaximumSwingEnergy()
    {
        // Takes the energy cap from player data.
        remainingSwingEnergryAttribute.maximumValue = mainGameManager.GetPlayerDataService().maximumEnergy;
    }

    public void SetRemainingSwingEnergy(float swingEnergy)
    {
        remainingSwingEnergryAttribute.SetAttributeVaule(swingEnergy);
    }

    public float GetRemainingSwingEnergy()
    {
        return remainingSwingEnergryAttribute.GetCurrentValue();
    }

    public void IncreaseSwingEnergy(float energy)
    {
        remainingSwingEnergryAttribute.IncreaseAttributeByValue(energy);
    }

    public void DecreaseSwingEnergy(float energy)
    {
        remainingSwingEnergryAttribute.DecreaseAttributeByValue(energy);
    }

    public void SetPosition(Vector3 aPosition)
    {
        spiderPhysicalBody.position = aPosition;
    }

	public Vector3 GetPosition()
	{
		return spiderPhysicalBody.position;
	}

    public void SetRotation(Quaternion aQuaternion)
    {
        spiderPhysicalBody.rotation = aQuaternion;
    }

    public void Rotate(Vector3 aRotation)
    {
        spiderPhysicalBody.Rotate(aRotation);
    }

    //Methods for Physics Settings
    public void ConnectRigidbodyToFixedJoint(Rigidbody aRigidBody)
    {
        // Adds a new joint on every call, so repeated calls without RemoveFixedJoint leave several
        // joints, while GetFixedJoint and RemoveFixedJoint reach only one of them.
        FixedJoint fjoint = spiderPhysicalBody.gameObject.AddComponent<FixedJoint>();
        fjoint.connectedBody = aRigidBody;
    }

    public FixedJoint GetFixedJoint()
    {
        return spiderPhysicalBody.GetComponent<FixedJoint>();
    }

    public void RemoveFixedJoint()
    {
        // Destroy takes effect at the end of the frame, so GetFixedJoint can still return this
        // joint until then.
        if (spiderPhysicalBody.GetComponent<FixedJoint>() != null)
            Destroy(spiderPhysicalBody.GetComponent<FixedJoint>());
    }

    public void SetAbsoluteForce(Vector3 aForce)
    {
        // Both force setters need a ConstantForce component on the physical body.
        spiderPhysicalBody.GetComponent<ConstantForce>().force = aForce;
    }

    public void SetRelativeForce(Vector3 aForce)
    {
        spiderPhysicalBody.GetComponent<ConstantForce>().relativeForce = aForce;
    }

    public void SetKinematic()
    {
        spiderRigidBody.isKinematic = true;
    }

    public void ResetKinematic()
    {
        if (spiderRigidBody.isKinematic == true)
        {
            spiderRigidBody.isKinematic = false;
        }
        // Velocities are cleared even if the body was already non-kinematic, so the spider
        // restarts from rest.
        spiderRigidBody.velocity = Vector3.zero;
        spiderRigidBody.angularVelocity = Vector3.zero;
    }

    public void SetWebEndPosition(Vector3 aPosition)
    {
        spiderWebEnd.position = aPosition;
    }

    public void SetWebEndLocalPosition(Vector3 aPosition)
    {
        spiderWebEnd.localPosition = aPosition;
    }

    public void AddVectorToWebEndPosition(Vector3 aVector)
    {
        spiderWebEnd.position += aVector;
    }

    public Vector3 GetWebEndPosition()
    {
        return spiderWebEnd.position;
    }

    public Vector3 GetWebStartPosition()
    {
        return spiderWebStart.position;
    }
    public void ResetWebEndPositionToWebStartPosition()
    {
        spiderWebEnd.position = spiderWebStart.position;
    }

    public void SetWeb2EndPosition(Vector3 aPosition)
    {
        spiderWeb2End.position = aPosition;
    }

    public void SetWeb2EndLocalPosition(Vector3 aPosition)
    {
        spiderWeb2End.localPosition = aPosition;
    }

    public void AddVectorToWeb2EndPosition(Vector3 aVector)
    {
        spiderWeb2End.position += aVector;
    }

    public Vector3 GetWeb2EndPosition()
    {
        return spiderWeb2End.position;
    }

    public Vector3 GetWeb2StartPosition()
    {
        return spiderWeb2Start.position;
    }
    public void ResetWeb2EndPositionToWeb2StartPosition()
    {
        spiderWeb2End.position = spiderWeb2Start.position;
    }

    private void DrawBoost()
    {
        if (mouseClickCollider.SpiderIsSwinging())
        {
            furBoostParticles.gameObject.SetActive(true);
        }
        else
        {
            furBoostParticles.gameObject.SetActive(false);
        }
    }

    private void AnimateSpider()
    {
        // falling
        spiderHeadAnimator.SetBool("Fall", mouseClickCollider.SpiderIsFalling() ? true : false);
        spiderLegsAnimator.SetBool("Fall", mouseClickCollider.SpiderIsFalling() ? true : false);

        spiderHeadAnimator.SetBool("Swing", mouseClickCollider.SpiderIsSwinging() ? true : false);
        spiderLegsAnimator.SetBool("Swing", mouseClickCollider.SpiderIsSwinging() ? true : false);

        spiderHeadAnimator.SetBool("Shoot", mouseClickCollider.ShootingWeb() ? true : false);
        spiderLegsAnimator.SetBool("Shoot", mouseClickCollider.ShootingWeb() ? true : false);

        //scooping
        spiderHeadAnimator.SetBool("Scoop", mouseClickCollider.ScoopingFly() ? true : false);
        spiderLegsAnimator.SetBool("Scoop", mouseClickCollider.ScoopingFly() ? true : false);

        // speed
        spiderHeadAnimator.SetFloat("Speed", spiderMovementSpeed);
        spiderLegsAnimator.SetFloat("Speed", spiderMovementSpeed);
        // Playback speed follows movement: with animatorSpeedPerSpiderSpeed 10 and a speed of 0.1
        // both animators run at normal rate, and a stationary spider freezes them.
        spiderHeadAnimator.speed = spiderLegsAnimator.speed = animatorSpeedPerSpiderSpeed * spiderMovementSpeed;
    }

    public Transform GetAccessoryNode()
    {
        return accessoryNode;
    }

    public MouseClickTriggering GetMouseClickCollider()
    {
        return mouseClickCollider;
    }

    /// <summary>
    /// Each sound is stopped by name on the physical body's game object.
    /// </summary>
    public void StopSpiderSounds()
    {
        //Stop all the sounds if stopped during scoop
        mainGameManager.GetAudioService().StopSound(GetSpiderPhysicalBody().gameObject, "AudioFall");
        mainGameManager.GetAudioService().StopSound(GetSpiderPhysicalBody().gameObject, "AudioScared1");
        mainGameManager.GetAudioService().StopSound(GetSpiderPhysicalBody().gameObject, "AudioScared2");
        mainGameManager.GetAudioService().StopSound(GetSpiderPhysicalBody().gameObject, "AudioScared3");
        mainGameManager.GetAudioService().StopSound(GetSpiderPhysicalBody().gameObject, "AudioEat1");
        mainGameManager.GetAudioService().StopSound(GetSpiderPhysicalBody().gameObject, "AudioEat2");
        mainGameManager.GetAudioService().StopSound(GetSpiderPhysicalBody().gameObject, "AudioEat3");
        mainGameManager.GetAudioService().StopSound(GetSpiderPhysicalBody().gameObject, "AudioFlyout1");
        mainGameManager.GetAudioService().StopSound(GetSpiderPhysicalBody().gameObject, "AudioFlyout2");
        mainGameManager.GetAudioService().StopSound(GetSpiderPhysicalBody().gameObject, "AudioFlyout3");
        mainGameManager.GetAudioService().StopSound(GetSpiderPhysicalBody().gameObject, "AudioFlyout4");
    }
}
