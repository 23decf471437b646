/*
 * Runs one round of the spider game in a Unity scene. StartGame resets the spider, mower,
 * spawners, object pools, counters and tutorial objects, waits briefly in a coroutine, then
 * releases the spider with an initial push and turns play mode on. While play mode is on, Update
 * refreshes the distance and energy texts, plays the scared and fall sounds and checks for a fall,
 * and LateUpdate smooths the spider model and the camera. A fall below the death height either
 * grants one revive or ends the round. After that, milestone rewards, web tutorials or an
 * interstitial ad run one after another before the end screen, with the event handlers subscribed
 * in OnEnable passing control from each step to the next. The game service's play, tutorial and
 * tutorial-active flags, together with Time.timeScale, decide which of these paths runs on a given
 * frame or click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Holds the per-round state (distance, flies, revive flags, tutorial step, milestone queue).
/// StartGame and CheckForMilestone reset this state at the start of each round or game over. Public
/// fields are set on the component in the scene.
/// </summary>
public class InGameController : MonoBehaviour {

	// MANAGERS
	private MainGameManager mainGameManager;
	/// <summary>
	/// Used to open the end screens, web tutorials and in-game menu, and its inGame object is the
	/// owner of the in-game music.
	/// </summary>
	private SceneManager_InGame sceneManager;

	// INSPECTOR REFERENCE VARIABLES
	public EndScreenController endScreenPromoController;
	public EndScreenController endScreenNoAdController;
	/// <summary>
	/// Shown once for each milestone reached; the finish event of its UIAnimationUtil drives the
	/// next milestone or the ad step.
	/// </summary>
	public Transform achivementMessage;
	public Transform spawner;
	/// <summary>
	/// Moved to the clicked point to shoot webs, given its capsule radius from the autoTarget
	/// upgrade, and lifted to y 100 when a click cannot shoot.
	/// </summary>
	public Transform mouseClickCollider;
	public Mower mower;
	/// <summary>
	/// Also seeds both smoothing positions, cameraPositionWithoutOffset and spiderModelPos, in
	/// StartGame.
	/// </summary>
	public Vector3 spiderSpawnPosition;
	public Vector3 spiderDefaultRotation;
	public Vector3 lawnMowerSpawnPosition;

	public Transform mainCamera;
	/// <summary>
	/// Its x and y are subtracted from the smoothed spider position each frame; its z is used as
	/// the camera's z only in StartGame.
	/// </summary>
	public Vector3 mainCameraOffset;

	/// <summary>
	/// Multiplied by the camera's distance from the spider to give the Lerp factor, so the camera
	/// catches up faster the further it lags: with 0.05 and a 4-unit gap it moves 20% of the way.
	/// </summary>
	public float mainCameraFollowingFactor;

	// MAIN 'LOVELY WEB' SHOOT VARIABLES
	public float webShootRate = 0.5f;
	/// <summary>
	/// Earliest Time.time at which the next web may be shot; with webShootRate 0.5, a shot at t=10
	/// blocks clicks until after t=10.5.
	/// </summary>
	private float webNextShoot;

	// SPIDER PHYSICS
	public float fallMinY;

	// SPIDER AUDIO
	private float nextFallAudioTime;
	/// <summary>
	/// Minimum seconds between two plays of the fall sound while the spider stays below fallMinY.
	/// </summary>
	public float fallAudioRepeatTime;

	// CHECK IF SPIDER FELL
	public float fallDieY;

	// REMEMBER MAXIMUM DISTANCE
	public float bufferDistance = 30.0f;
	/// <summary>
	/// Furthest spider x reached minus bufferDistance; it only grows during a round and is reset to
	/// 0 in StartGame.
	/// </summary>
	private float distanceMade;

	// FLIES SNAPPED
	private ushort fliesSnapped;

	// INGAME UI
	public Text distanceText;
	/// <summary>
	/// Shared by UpdateEnergyBar and SetMaximumEnergyText; each clears it before building its own
	/// string.
	/// </summary>
	private StringBuilder energyStringBuilder = new StringBuilder();
	public Text energyText;
	public Text maximumEnergyText;
	public RectTransform swingEnergyMeterFlash;
	public GameObject inGameMenuButton;

	// TREMBLING
	public float tremblingStartDistance;
	/// <summary>
	/// Distance to the mower at which trembling reaches full strength; at distances between this
	/// and tremblingStartDistance the strength scales linearly.
	/// </summary>
	public float tremblingStrongestDistance;

	// SCARED TRIGGER
	public float scaredTriggerDistance;
	/// <summary>
	/// Time.time after which the next scared sound may play.
	/// </summary>
	private float nextScaredAudioTime;
	public float scaredAudioRepeatTime;

	// GAME STATE
	private bool fellOnce;

	// FINAL HIT
	private bool doRevive;
	/// <summary>
	/// Set through SetCatchedByMower; when true, CheckFall skips the revive and ends the round.
	/// </summary>
	private bool catchedByMower;

	// MENU CAMERA ANIMATOR
	public Animator mainMenuCameraAnimator;

	// MILESTONE ACHIEVEMENT
	private List<int> reachedMilestones = new List<int>();

    // TUTORIAL
    public GameObject tutorialObjects;
    public GameObject tutorialFlyPrefab;
    /// <summary>
    /// Makes the fourth tutorial trigger act only once per round; StartGame clears it.
    /// </summary>
    private bool tutorialCollider4Entered;
    /// <summary>
    /// Offset from the spider to where the tutorial fly spawns; the hand and text offsets below are
    /// added on top of it.
    /// </summary>
    public Vector3 tutorialFlyOffset;
	public Vector3 tutorialHandOffset;
    public Vector3 tutorialText2Offset;
    public Vector3 tutorialText3Offset;

    // MISC
    private Vector3 cameraPositionWithoutOffset;
	/// <summary>
	/// Smoothed position of the visible spider model, moved 30% of the way to the physics position
	/// each LateUpdate.
	/// </summary>
	private Vector3 spiderModelPos;

	/// <summary>
	/// Resolves the manager singletons, sets up the layer collision matrix and picks a camera field
	/// of view from the screen aspect ratio.
	/// </summary>
	void Awake() {
		// Load Managers
		mainGameManager = MainGameManager.GetMainGameManager();
		sceneManager = SceneManager_InGame.GetSceneManager();

		// Ignore the collision between the "Grass"-Layer and itself
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Grass"), LayerMask.NameToLayer("Grass"));

		// Ignore the collision between the "Grass"-Layer and "noCollision"-Layer
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Grass"), LayerMask.NameToLayer("NoCollision"));

		// Ignore the collision bewteen the Lawn mower and noCollision
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("LawnMower"), LayerMask.NameToLayer("NoCollision"));

		// Ignore the collision between the "Default"-Layer and "noCollision"-Layer (for grass explosion pfx object)
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("NoCollision"));

		// Ignore the collision between the "Spider"-Layer and "noCollision"-Layer (for grass explosion pfx object)
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Spider"), LayerMask.NameToLayer("NoCollision"));

		// Ignore the collision between the "Spider"-Layer and "Grass"-Layer
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Spider"), LayerMask.NameToLayer("Grass"));

        // Ignore the collision between the "LawnMower" and "TutorialObject"
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("LawnMower"), LayerMask.NameToLayer("TutorialObject"));

		// Ignore the collision between the "Default" and "TutorialObject"
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("TutorialObject"));

		// Ignore the collision between the "Grass" and "TutorialObject"
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Grass"), LayerMask.NameToLayer("TutorialObject"));

		// Ignore the collision between the "NoCollision" and "TutorialObject"
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("NoCollision"), LayerMask.NameToLayer("TutorialObject"));

		// Ignore the collision between the "LawnMower" and "Fly"
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("LawnMower"), LayerMask.NameToLayer("Fly"));

		// lawnmower 2 collision
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("LawnMower2"), LayerMask.NameToLayer("LawnMower"));
		// LawnMower2 is set to ignore every layer named here, itself included.
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("LawnMower2"), LayerMask.NameToLayer("LawnMower2"));
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("LawnMower2"), LayerMask.NameToLayer("Grass"));
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("LawnMower2"), LayerMask.NameToLayer("Spider"));
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("LawnMower2"), LayerMask.NameToLayer("Fly"));
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("LawnMower2"), LayerMask.NameToLayer("NoCollision"));
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("LawnMower2"), LayerMask.NameToLayer("Default"));
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("LawnMower2"), LayerMask.NameToLayer("TutorialObject"));

		// Switch to four bone skinning
		QualitySettings.blendWeights = BlendWeights.FourBones;

		// Adjust the field of view depending on the screen aspect ratio
		float defaultScreenWidth = 3.1f;
		// Value used for aspect ratios at or below narrowScreenAspect; wider screens get smaller
		// values.
		float narrowScreenWidth = 5.0f;

		float narrowScreenAspect = 1.3f;
		float defaultScreenAspect = 1.7f;

		// Linear interpolation between the two aspect limits: at aspect 1.5 the value is 5.0 - 1.9
		// * (0.2 / 0.4) = 4.05.
		float targetScreenWidth;
		if (Camera.main.aspect >= defaultScreenAspect)
			targetScreenWidth = defaultScreenWidth;
		else if (Camera.main.aspect <= narrowScreenAspect)
			targetScreenWidth = narrowScreenWidth;
		else targetScreenWidth = narrowScreenWidth - (narrowScreenWidth - defaultScreenWidth) *
				(Camera.main.aspect - narrowScreenAspect) / (defaultScreenAspect - narrowScreenAspect);

		// The camera and its first child camera get the same value so the two views stay matched;
		// InitSpawners later checks this value for exactly 5.0.
		mainCamera.GetComponent<Camera>().fieldOfView = targetScreenWidth;
		mainCamera.GetChild(0).GetComponent<Camera>().fieldOfView = targetScreenWidth;
	}

    /// <summary>
    /// Subscribes to the ad, tutorial, achievement animation and web tutorial events that carry the
    /// round's end and tutorial flow.
    /// </summary>
    private void OnEnable()
    {
        mainGameManager.GetAdService().interstitialAdDismissed += OnInterstitialAdDismissed;
        mainGameManager.GetAdService().rewardedVideoAdCompleted += OnRewardedVideoAdCompleted;
        mainGameManager.GetAdService().rewardedVideoAdDismissed += OnRewardedVideoAdDismissed;
        TutorialColliderUtil.tutorialColliderUtilEnter += HandletutorialColliderUtilEnter;
        TutorialColliderUtil.tutorialColliderUtilExit += HandletutorialColliderUtilExit;
        achivementMessage.GetComponent<UIAnimationUtil>().uiAnimationUtilOnAnimationFinished += MilestoneAnimationFinishedHandler;
        WebTutorialContoller.onClosed += HandleWebTutorialonClosed;
    }

    /// <summary>
    /// Removes the same handlers added in OnEnable, so a disabled controller receives no more
    /// events.
    /// </summary>
    private void OnDisable()
    {
        // Unsubscribing is skipped when the manager reference is null.
        if (mainGameManager != null)
        {
            mainGameManager.GetAdService().interstitialAdDismissed -= OnInterstitialAdDismissed;
            mainGameManager.GetAdService().rewardedVideoAdCompleted -= OnRewardedVideoAdCompleted;
            mainGameManager.GetAdService().rewardedVideoAdDismissed -= OnRewardedVideoAdDismissed;
            TutorialColliderUtil.tutorialColliderUtilEnter -= HandletutorialColliderUtilEnter;
            TutorialColliderUtil.tutorialColliderUtilExit -= HandletutorialColliderUtilExit;
            achivementMessage.GetComponent<UIAnimationUtil>().uiAnimationUtilOnAnimationFinished -= MilestoneAnimationFinishedHandler;
            WebTutorialContoller.onClosed -= HandleWebTutorialonClosed;
        }
    }

    /// <summary>
    /// Runs after every Update in the frame, so the model and camera follow the spider position as
    /// it stands after that frame's logic.
    /// </summary>
    void LateUpdate()
	{
		if (mainGameManager.GetGameService().GetPlayMode())
		{
			PositionSpiderAndMainCamera();
		}
	}

	/// <summary>
	/// Per-frame round logic runs only in play mode, so it stops while paused, before the spider is
	/// released and after EndGame.
	/// </summary>
	void Update() {
        if (mainGameManager.GetGameService().GetPlayMode())
        {
            UpdateDistanceMadeText();
            UpdateEnergyBar();
            CheckSpiderScared();
            CheckSpiderFallSound();
            CheckFall();
        }

    }

    // POSITIONING THE SPIDER
    private void PositionSpiderAndMainCamera()
	{
		// The physics body's position is the target; the model and the camera both chase it.
		Vector3 targetSpiderModelPos = mainGameManager.GetSpiderService().GetSpider().GetPosition();

		// Trick to avoid the spider from shaking while being lifted
		spiderModelPos = Vector3.Lerp(spiderModelPos, targetSpiderModelPos, 0.3f);
		// The model is placed at the smoothed position, not the physics one, so jitter in the body
		// is damped on screen.
		mainGameManager.GetSpiderService().GetSpider().PositionSpiderModel(spiderModelPos);
		mainGameManager.GetSpiderService().GetSpider().PositionFurCoordinate();

		// Move the main camera in x- and y-Direction, keep its z position
		float spiderMouseColliderDistance = Vector3.Distance(cameraPositionWithoutOffset,
			 targetSpiderModelPos);
		// Vector3.Lerp clamps its factor to 1, so once the distance times the factor reaches 1 the
		// camera snaps onto the spider.
		cameraPositionWithoutOffset = Vector3.Lerp(cameraPositionWithoutOffset, targetSpiderModelPos,
			spiderMouseColliderDistance * mainCameraFollowingFactor);
		// Only x and y follow the spider; the camera keeps the z it was given in StartGame.
		mainCamera.position = new Vector3(cameraPositionWithoutOffset.x - mainCameraOffset.x,
			cameraPositionWithoutOffset.y - mainCameraOffset.y, mainCamera.position.z);

		// trembling
		float distanceToMower = Mathf.Abs(mainGameManager.GetSpiderService().GetSpider().GetPosition().x -
			mower.GetPosition().x);
		// Distance is the absolute x gap, so trembling also happens when the spider is level with
		// or behind the mower. It never happens in tutorial mode.
		if (!mainGameManager.GetGameService().GetTutorialMode() && distanceToMower < tremblingStartDistance)
		{
			// Picks a random angle of 0 to 359 degrees, converted to radians, for the shake
			// direction.
			float trembleDirection = Random.Range(0f, 359f) / 180.0f * Mathf.PI;
			Vector2 trembleVec = new Vector2(Mathf.Sin(trembleDirection), Mathf.Cos(trembleDirection));
			// With start 10, strongest 4 and distance 7, strength = 3 / 6 = 0.5; any distance
			// below the strongest gives more than 1, which is clamped.
			float trembleStrength = (tremblingStartDistance - distanceToMower) /
				(tremblingStartDistance - tremblingStrongestDistance);
			if (trembleStrength > 1.0f)
				trembleStrength = 1.0f;
			// Limits the shake to at most 0.1 units from the followed position.
			trembleVec *= 0.1f * trembleStrength;
			// The shake is added only to the camera's position, not to
			// cameraPositionWithoutOffset, so it does not build up over frames.
			mainCamera.position = new Vector3(mainCamera.position.x + trembleVec.x,
				mainCamera.position.y + trembleVec.y, mainCamera.position.z);
		}
	}

	// Handle main mouse click
	public void OnClick() {
		// Clicks do nothing during the tutorial except while a tutorial prompt has paused the game
		// and is waiting for input.
		if (!mainGameManager.GetGameService().GetTutorialMode() || mainGameManager.GetGameService().GetTutorialActiveMode())
		{
            if (mainGameManager.GetGameService().GetTutorialActiveMode())
            {
                // At a circle prompt, only a click whose UI raycast hits an object named "Circle"
                // resumes the game; that hides the circle's parent and restores time scale 1.
                if( mainGameManager.GetGameService().GetTutorialWaitForCircleHit())
                {
                    PointerEventData pointer = new PointerEventData(EventSystem.current);
                    pointer.position = Input.mousePosition;
                    List<RaycastResult> raycastResults = new List<RaycastResult>();
                    EventSystem.current.RaycastAll(pointer, raycastResults);
                    bool hitCircle = false;
                    for (int i = 0; i < raycastResults.Count; ++i)
                    {
                        if (raycastResults[i].gameObject.name == "Circle")
                        {
                            hitCircle = true;
                            mainGameManager.GetGameService().SetTutorialActiveMode(false);
                            mainGameManager.GetGameService().SetTutorialWaitForCircleHit(false);
                            raycastResults[i].gameObject.transform.parent.gameObject.SetActive(false);
                            Time.timeScale = 1.0f;
                        }
                    }
                    // A click that misses the circle is ignored and shoots no web.
                    if (!hitCircle)
                        return;
                } else
                {
                    // Prompts that do not wait for the circle resume on any click, and that click
                    // goes on to shoot a web.
                    Time.timeScale = 1.0f;
                    mainGameManager.GetGameService().SetTutorialActiveMode(false);
                }
            }

            // Rate limit on web shots, based on scaled Time.time.
            if ( Time.time > webNextShoot)
            {
                webNextShoot = Time.time + webShootRate;

                // A new web is shot only when the spider has no web connection and is not scooping
                // a fly.
                if (mouseClickCollider.GetComponent<MouseClickTriggering>().GetWebConnectionCollider() == null &&
                    !mouseClickCollider.GetComponent<MouseClickTriggering>().ScoopingFly())
                {
                    Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
                    // The cursor ray is intersected with a plane facing along z through the
                    // collider, so the collider keeps its depth and only moves in x and y.
                    Plane objectPlane = new Plane(new Vector3(0, 0, 1), mouseClickCollider.transform.position);
                    float enter;
                    // Raycast returns false when the ray runs parallel to the plane or meets it
                    // behind its origin; then nothing is shot.
                    if (objectPlane.Raycast(mouseRay, out enter))
                    {
                        mouseClickCollider.transform.position = mouseRay.GetPoint(enter);
                        mouseClickCollider.GetComponent<MouseClickTriggering>()
                            .ShootWeb(mouseClickCollider.transform.position);
                        mainGameManager.GetAudioService().PlaySound(mainGameManager.GetSpiderService().GetSpider()
                            .GetSpiderPhysicalBody().gameObject, "AudioWebShoot");
                    }
                }
                else
                {
                    // When a web is attached or a fly is being scooped, the click only lifts the
                    // collider to y 100, keeping its x and z.
                    mouseClickCollider.transform.position = new Vector3(mouseClickCollider.transform.position.x, 100.0f,
                        mouseClickCollider.transform.position.z);
                }
            }
		}
	}

	// Check if the spider fell to low and trigger the revive function or the game over if no
	// revive is available
	private void CheckFall()
	{
		// Below fallDieY, the first fall of a round can revive the spider; any later fall, or a
		// fall after the mower caught it, ends the round.
		if (mainGameManager.GetGameService().GetPlayMode())
		{
			// While a revive is running (for 0.5 s), being below fallDieY is not checked again, so
			// the launch has time to lift the spider back up.
			if (mainGameManager.GetSpiderService().GetSpider().GetPosition().y < fallDieY && !doRevive)
			{
				// DoRevive is only called when the spider was not caught and has not fallen this
				// round, because the && short-circuits after the first part.
				if (!catchedByMower & !fellOnce && mainGameManager.GetSpiderService().DoRevive())
				{
					mainGameManager.GetSpiderService().GetSpider().StopSpiderSounds();
					mainGameManager.GetAudioService().PlaySound(mainGameManager.GetSpiderService()
						.GetSpider().GetSpiderPhysicalBody().gameObject, "AudioKingReturn");
					doRevive = true;
					// StopRevive runs 0.5 s later, so the fall check resumes.
					Invoke("StopRevive", 0.5f);
					// Sets the velocity directly to launch the spider forward and up, overriding
					// its current fall speed.
					mainGameManager.GetSpiderService().GetSpider().GetSpiderPhysicalBody().GetComponent<Rigidbody>()
						.velocity = new Vector3(25.0f, 41, 0.0f);
				}
				else
				{
					GameOver();
				}
				// Set in both branches, so the next fall in this round always reaches GameOver.
				fellOnce = true;
			}
		}
	}

	/// <summary>
	/// Called from outside this class; after it, a fall in this round ends the round without a
	/// revive.
	/// </summary>
	public void SetCatchedByMower()
	{
		catchedByMower = true;
	}

	// Reset 'doRevive' to false
	private void StopRevive()
	{
		doRevive = false;
	}

	//Remember maximum distance made
	private void UpdateDistanceMadeText()
	{
		// Distance counts from bufferDistance onward: spider x 130 with buffer 30 gives 100, and x
		// below 30 leaves it at 0.
		float distanceMadeBuf = mainGameManager.GetSpiderService().GetSpider().GetPosition().x -
			 bufferDistance;
		if (distanceMadeBuf > distanceMade)
		{
			distanceMade = distanceMadeBuf;
		}
		// Printed with no decimals and followed by two apostrophes.
		distanceText.text = distanceMade.ToString("F0") + "''";
	}

	public float GetDistanceMade()
	{
		return distanceMade;
	}

	/// <summary>
	/// A ushort, so in the default unchecked context it wraps to 0 after 65535.
	/// </summary>
	public void IncreaseFliesSnapped()
	{
		fliesSnapped++;
	}

	public ushort GetFliesSnapped()
	{
		return fliesSnapped;
	}

	// INGAME UI
	private void UpdateEnergyBar()
	{
		// Rebuilds the energy bar as one "I" per rounded energy unit: 3.6 energy shows 4
		// characters, 0.4 shows none.
		energyStringBuilder.Remove(0, energyStringBuilder.Length);
		for (int i = 0; i < Mathf.RoundToInt(mainGameManager.GetSpiderService().GetSpider()
			.GetRemainingSwingEnergy()); i++)
		{
			energyStringBuilder.Append("I");

		}
		energyText.text = energyStringBuilder.ToString();
	}

	private void SetMaximumEnergyText()
	{
		energyStringBuilder.Remove(0, energyStringBuilder.Length);
		// Same bar format for the maximum energy, built once per round in StartGame.
		for (int i = 0; i < Mathf.RoundToInt(mainGameManager.GetPlayerDataService().maximumEnergy); i++)
		{
			energyStringBuilder.Append("I");

		}
		maximumEnergyText.text = energyStringBuilder.ToString();
	}

	//-------------------SPIDER AUDIO------------------------------
	// Check if the 'Fall' audio clip should be played and trigger it
	private void CheckSpiderFallSound()
	{
        // While the spider stays below fallMinY, the fall sound repeats at most once per
        // fallAudioRepeatTime, and other spider sounds stop first.
        if (mainGameManager.GetGameService().GetPlayMode()) {
            if (mainGameManager.GetSpiderService().GetSpider()
            .GetPosition().y < fallMinY && Time.time > nextFallAudioTime) {
                nextFallAudioTime = Time.time + fallAudioRepeatTime;
                mainGameManager.GetSpiderService().GetSpider().StopSpiderSounds();
                mainGameManager.GetAudioService().PlaySound(mainGameManager.GetSpiderService()
                    .GetSpider().GetSpiderPhysicalBody().gameObject, "AudioFall");
            }
        }
	}

	// Determine if the player is close to the mower
	public bool MowerCloseToSpider()
	{
		// Uses the signed x difference, so a spider level with or behind the mower also counts as
		// close.
		if (mainGameManager.GetSpiderService().GetSpider().GetPosition().x
				   - mower.GetPosition().x < scaredTriggerDistance)
			return true;
		else
			return false;
	}

	// Check if the 'Scared' audio clip should be played and trigger it
	private void CheckSpiderScared()
	{
		// Same closeness test as MowerCloseToSpider, rate-limited by scaredAudioRepeatTime.
		if (mainGameManager.GetSpiderService().GetSpider().GetPosition().x
				  - mower.GetPosition().x < scaredTriggerDistance && Time.time > nextScaredAudioTime)
		{
			nextScaredAudioTime = Time.time + scaredAudioRepeatTime;
			mainGameManager.GetSpiderService().GetSpider().StopSpiderSounds();
			// Random.Range with int arguments excludes the upper bound, so this picks 1, 2 or 3
			// evenly.
			switch (Random.Range(1, 4))
			{
				case 1:
					mainGameManager.GetAudioService().PlaySound(mainGameManager.GetSpiderService()
						.GetSpider().GetSpiderPhysicalBody().gameObject, "AudioScared1");
					break;
				case 2:
					mainGameManager.GetAudioService().PlaySound(mainGameManager.GetSpiderService()
						.GetSpider().GetSpiderPhysicalBody().gameObject, "AudioScared2");
					break;
				case 3:
					mainGameManager.GetAudioService().PlaySound(mainGameManager.GetSpiderService()
						.GetSpider().GetSpiderPhysicalBody().gameObject, "AudioScared3");
					break;
			}
		}
	}

	/// <summary>
	/// Resets the scene for a new round. The spider must be placed before any force is applied, and
	/// play mode is turned on only later in DoTheRestToStartGame.
	/// </summary>
	public void StartGame()
	{
        Time.timeScale = 1.0f;

		//-------TUTORIAL------ tutorialPlayed != 1 -> Show tutorial
		if (mainGameManager.GetPlayerDataService().GetTutorialPlayed() != 1)
        {
            // Any stored value other than 1 starts the tutorial, and the value is saved as 1 right
            // after, so the tutorial runs in one round only.
            mainGameManager.GetGameService().SetTutorialMode(true);
            mainGameManager.GetGameService().SetTutorialActiveMode(false);
            tutorialObjects.SetActive(true);
            // All four triggers are re-enabled, since the exit handler disables each one after
            // use.
            tutorialObjects.transform.Find("TutorialCollider1").gameObject.SetActive(true);
            tutorialObjects.transform.Find("TutorialCollider2").gameObject.SetActive(true);
            tutorialObjects.transform.Find("TutorialCollider3").gameObject.SetActive(true);
            tutorialObjects.transform.Find("TutorialCollider4").gameObject.SetActive(true);
            tutorialCollider4Entered = false;
            // Only the first text is visible at the start; the others are shown by the trigger
            // handlers.
            tutorialObjects.transform.Find("TutorialText1").gameObject.SetActive(true);
            tutorialObjects.transform.Find("TutorialText2").gameObject.SetActive(false);
            tutorialObjects.transform.Find("TutorialText3").gameObject.SetActive(false);
            tutorialObjects.transform.Find("TutorialText4").gameObject.SetActive(false);
            tutorialObjects.transform.Find("TutorialHand1").gameObject.SetActive(false);
            tutorialObjects.transform.Find("TutorialHand3").gameObject.SetActive(false);
            // Save that the tutorial was played
            mainGameManager.GetPlayerDataService().SetTutorialPlayed(1);
        } else
        {
            mainGameManager.GetGameService().SetTutorialMode(false);
            mainGameManager.GetGameService().SetTutorialActiveMode(false);
            // Outside the tutorial the whole tutorial group is hidden.
            tutorialObjects.SetActive(false);
        }
		// Reset Mower
		mower.SetPosition(lawnMowerSpawnPosition);
		// Reset all dynamically created objects
		DynamicObjectsManager.ResetGameObjectPools();
		// Pools and leftover instances are cleared before InitSpawners, which reads the tutorial
		// mode set above.
		DynamicObjectsManager.RemoveInstantiatedObjects();
		// Reset all spawners
		InitSpawners();
		// Recalculate the upgrades
		mainGameManager.GetPlayerDataService().InitializeUpgrades();
		// Modify the autoTarget radius
		mouseClickCollider.GetComponent<CapsuleCollider>().radius = mainGameManager.GetPlayerDataService().autoTarget;
		// Delete all hanging objects ( fly, mouse )
		mainGameManager.GetSpiderService().GetSpider().GetMouseClickCollider().RemoveObjects();
		// Removes anything still attached to the web and returns the click collider to its start,
		// so nothing carries over from the last round.
		mainGameManager.GetSpiderService().GetSpider().GetMouseClickCollider().ResetMouseClickColliderPosition();

		// Move the spider to the spawn position (need to be called before the absolute force is set)
		mainGameManager.GetSpiderService().GetSpider().SetPosition(spiderSpawnPosition);
		// Both smoothing states start at the spawn point, so the model and camera do not glide
		// over from where the last round ended.
		cameraPositionWithoutOffset = spiderModelPos = spiderSpawnPosition;

		// Move the camera to the spider spawn position with camera offset
		mainCamera.position = new Vector3(mainGameManager.GetSpiderService().GetSpider().GetPosition().x - mainCameraOffset.x,
			mainGameManager.GetSpiderService().GetSpider().GetPosition().y - mainCameraOffset.y,
			mainCameraOffset.z);
		// The rotation and web end are reset after the move, so the web starts at the new
		// position.
		mainGameManager.GetSpiderService().GetSpider().SetRotation(Quaternion.Euler(spiderDefaultRotation));
		mainGameManager.GetSpiderService().GetSpider().ResetWebEndPositionToWebStartPosition();

		// Initialize the maximum swing energy and set the remaining swing energy
		// to the maximum swing energy
		mainGameManager.GetSpiderService().GetSpider().InitializeMaximumSwingEnergy();
		// Remaining energy starts full; the bar and the maximum text are then drawn from these
		// values.
		mainGameManager.GetSpiderService().GetSpider().SetRemainingSwingEnergy(mainGameManager
			.GetPlayerDataService().maximumEnergy);
		SetMaximumEnergyText();

		// reset distance, flysnapped, etc
		distanceMade = 0.0f;
		// Clears the per-round counters and flags read by CheckFall and the milestone code.
		fliesSnapped = 0;
		fellOnce = false;
		doRevive = false;
		catchedByMower = false;

		// Refreshes the texts at once, since Update only does so after play mode turns on.
		UpdateDistanceMadeText();
		UpdateEnergyBar();

		mainGameManager.GetAudioService().StopSound(mainGameManager.GetSpiderService().GetSpider()
			.GetSpiderPhysicalBody().gameObject, "AudioFall");
		// The menu music stops here; the in-game music starts after the settle wait.
		mainGameManager.GetAudioService().StopMusic(mainGameManager.gameObject, "MenuMusic");
		// increase amount of rounds played
		mainGameManager.GetPlayerDataService().SetRoundsPlayed(mainGameManager.GetPlayerDataService()
			.GetRoundsPlayed() + 1);

		// Clears any absolute force left on the spider before the settle wait.
		StopSpiderInitialForce();
		// The rest runs after a short delay, outside this call.
		StartCoroutine(WaitForTheRestToStartGame());

	}

	//Wait for the physical properties to settle in to prevent buggy behaviour
	private IEnumerator WaitForTheRestToStartGame()
	{
		// WaitForSeconds uses scaled time; StartGame has set the time scale to 1, so this is 0.1
		// s.
		yield return new WaitForSeconds(0.1f);
		DoTheRestToStartGame();
	}

	// set the kinematic to false and do other stuff that shouldn't happen
	// at the same time as the above
	private void DoTheRestToStartGame()
	{
		// The body becomes non-kinematic only after the wait, right before the launch force is
		// applied.
		mainGameManager.GetSpiderService().GetSpider().ResetKinematic();
		// The tutorial launch is weaker (48, 132) and lasts 0.8 s; a normal launch pushes (120,
		// 340) for 0.25 s. The Invoke clears the force after that time.
		if (mainGameManager.GetGameService().GetTutorialMode())
        {
            mainGameManager.GetGameService().SetTutorialMode(true);
            mainGameManager.GetGameService().SetTutorialActiveMode(false);
			Invoke("StopSpiderInitialForce", 0.8f);
            mainGameManager.GetSpiderService().GetSpider().SetAbsoluteForce(new Vector3(48f, 132f, 0f));
        } else
        {
            Invoke("StopSpiderInitialForce", 0.25f);
            mainGameManager.GetSpiderService().GetSpider().SetAbsoluteForce(new Vector3(120f, 340f, 0f));
        }
		// The mower's start delay counts from the launch, not from StartGame.
		mower.ResetMowerStartDelayTimer();

		mainGameManager.GetAudioService().PlayMusic(sceneManager.inGame.gameObject, "InGame_Music");

		mainGameManager.GetAudioService().PlaySound(mower.gameObject, "MowerAudio1");
		mainGameManager.GetAudioService().PlaySound(mower.gameObject, "MowerAudio2");
		mainGameManager.GetAudioService().PlaySound(mower.gameObject, "MowerAudio3");

		// Set last, so per-frame checks and clicks begin only once the spider is launched.
		mainGameManager.GetGameService().SetPlayMode(true);
	}

	/// <summary>
	/// EndGame stops physics and play mode first; CheckForMilestone then starts the reward, ad and
	/// end-screen chain.
	/// </summary>
	private void GameOver()
	{
		// call end game logic
		EndGame();
		CheckForMilestone();
	}

	// ACHIEVEMENT MILESTONE
	private void CheckForMilestone()
	{
		// The queue is cleared here, so it only holds milestones newly reached in this round.
		bool milestoneReached = false;
		reachedMilestones.Clear();

		// The loop stops at the first milestone beyond distanceMade, so later milestones are only
		// checked if the array is sorted by ascending x. Example: x values 500, 1000, 2000 with
		// distance 1200 and none claimed queues indices 0 and 1.
		for (int i = 0; i < mainGameManager.GetPlayerDataService().GetMilestones().Length; ++i)
		{
			if (distanceMade < mainGameManager.GetPlayerDataService().GetMilestones()[i].x)
				break;
			// y works as a claimed flag: 0 means unclaimed, and it is set to 1 so the same
			// milestone rewards only once.
			if (mainGameManager.GetPlayerDataService().GetMilestones()[i].y == 0.0f)
			{
				mainGameManager.GetPlayerDataService().GetMilestones()[i].y = 1.0f;
				reachedMilestones.Add(i);
				milestoneReached = true;
			}
		}

		if (milestoneReached)
		{
			// Saves the claimed flags before the rewards are handed out.
			mainGameManager.GetPlayerDataService().SavePlayerData();
			// Only the first queued milestone is shown now; the others follow each time the
			// achievement animation finishes.
			MilestoneReached();
		}
		else
		{
			HandleAdsBeforeEndscreen();
		}
	}

	// unlocks a new random accessory, preferring one that is still locked
	private void MilestoneReached()
	{
		// Shows the achievement panel and unlocks an accessory, preferring locked ones grouped by
		// total attribute bonus.
		achivementMessage.gameObject.SetActive(true);

		// check if all accessories are unlocked
		bool allUnlocked = true;
		// First is the None element
		for (int i = 1; i < mainGameManager.GetPlayerDataService().GetAvailableAccessories().Length; ++i)
		{
			// Index 0 is skipped both here and in the random pick below.
			if (mainGameManager.GetPlayerDataService().GetAvailableAccessories()[i] == 0)
			{
				allUnlocked = false;
				break;
			}
		}

		int accessoryIndex = 0;
		// When every accessory is unlocked, one of indices 1 to Length-1 is picked and set to
		// unlocked again.
		if (allUnlocked)
			accessoryIndex = Random.Range(1, mainGameManager.GetPlayerDataService().GetAvailableAccessories()
				.Length);
		else
		{
			// Locked accessories are sorted by the sum of their attributeBonus values; sums other
			// than 1, 2 or 3 fall into no list.
			List<int> attributePlus1 = new List<int>();
			List<int> attributePlus2 = new List<int>();
			List<int> attributePlus3 = new List<int>();
			for (int i = 1; i < mainGameManager.GetPlayerDataService().GetAvailableAccessories().Length; i++)
			{
				if (mainGameManager.GetPlayerDataService().GetAvailableAccessories()[i] == 0)
				{
					int bonusSum = 0;
					for (int j = 0; j < mainGameManager.GetAccessoriesService().accessories[i].attributeBonus.Length; j++)
					{
						bonusSum += mainGameManager.GetAccessoriesService().accessories[i].attributeBonus[j];
					}
					switch (bonusSum)
					{
						case 1:
							attributePlus1.Add(i);
							break;
						case 2:
							attributePlus2.Add(i);
							break;
						case 3:
							attributePlus3.Add(i);
							break;
					}
				}
			}

			int randomIndex;
			// Rolls 1 to 10: 1 to 6 (60%) prefers +1, 7 to 9 (30%) prefers +2, and 10 (10%)
			// prefers +3, each falling back to the other lists in the order shown.
			int random = Random.Range(1, 11);
			if (random <= 6)
			{
				if (attributePlus1.Count > 0)
				{
					randomIndex = Random.Range(0, attributePlus1.Count);
					accessoryIndex = attributePlus1[randomIndex];
				}
				else if (attributePlus2.Count > 0)
				{
					randomIndex = Random.Range(0, attributePlus2.Count);
					accessoryIndex = attributePlus2[randomIndex];
				}
				else
				{
					randomIndex = Random.Range(0, attributePlus3.Count);
					accessoryIndex = attributePlus3[randomIndex];
				}
			}
			else if (random <= 9)
			{
				if (attributePlus2.Count > 0)
				{
					randomIndex = Random.Range(0, attributePlus2.Count);
					accessoryIndex = attributePlus2[randomIndex];
				}
				else if (attributePlus1.Count > 0)
				{
					randomIndex = Random.Range(0, attributePlus1.Count);
					accessoryIndex = attributePlus1[randomIndex];
				}
				else
				{
					randomIndex = Random.Range(0, attributePlus3.Count);
					accessoryIndex = attributePlus3[randomIndex];
				}
			}
			else
			{
				if (attributePlus3.Count > 0)
				{
					randomIndex = Random.Range(0, attributePlus3.Count);
					accessoryIndex = attributePlus3[randomIndex];
				}
				else if (attributePlus1.Count > 0)
				{
					randomIndex = Random.Range(0, attributePlus1.Count);
					accessoryIndex = attributePlus1[randomIndex];
				}
				else
				{
					randomIndex = Random.Range(0, attributePlus2.Count);
					accessoryIndex = attributePlus2[randomIndex];
				}
			}
		}
		// Marks the chosen accessory as unlocked and saves it right away.
		mainGameManager.GetPlayerDataService().GetAvailableAccessories()[accessoryIndex] = 1;
		mainGameManager.GetPlayerDataService().SavePlayerData();

		Transform transThanksNote = achivementMessage.Find("Panel").Find("TD_CongratMessage");
		switch (Random.Range(1, 5))
		{
			case 1:
				mainGameManager.GetLanguageService().SetDynamicTranslateObjectToNode(transThanksNote, "T99", true);
				break;
			case 2:
				mainGameManager.GetLanguageService().SetDynamicTranslateObjectToNode(transThanksNote, "T99", true);
				break;
			case 3:
				mainGameManager.GetLanguageService().SetDynamicTranslateObjectToNode(transThanksNote, "T99", true);
				break;
			case 4:
				mainGameManager.GetLanguageService().SetDynamicTranslateObjectToNode(transThanksNote, "T99", true);
				break;
			default:
				mainGameManager.GetLanguageService().SetDynamicTranslateObjectToNode(transThanksNote, "T99", true);
				break;
		}

		// Fills the panel with the chosen accessory's picture and name.
		achivementMessage.Find("Panel").Find("Accessory").Find("ImageContainer")
			.Find("PropImage").GetComponent<Image>().sprite =
			mainGameManager.GetAccessoriesService().accessories[accessoryIndex].picture;

		achivementMessage.Find("Panel").Find("Accessory").Find("PropName").GetComponent<Text>().text =
			mainGameManager.GetAccessoriesService().accessories[accessoryIndex].itemName;

        languageData lTranslateInfo = mainGameManager.GetLanguageService().GetDynamicTranslateObject("T104");
        // Replaces the literal "1000" in the translated text with the distance of the milestone
        // being shown, the head of the queue.
        lTranslateInfo.text = lTranslateInfo.text.Replace("1000", mainGameManager.GetPlayerDataService().GetMilestones()[reachedMilestones[0]].x.ToString());

        mainGameManager.GetLanguageService().UpdateChildTextAndActiveStatus(achivementMessage.Find("Panel").Find("Accessory").Find("TD_Milestone"),
            lTranslateInfo.length, lTranslateInfo.text);

        // Removes the shown milestone, so the animation-finished handler can tell whether more
        // remain.
        reachedMilestones.RemoveAt(0);
	}

	/// <summary>
	/// Runs when the achievement animation ends: it shows the next queued milestone, or moves on to
	/// ads once the queue is empty.
	/// </summary>
	private void MilestoneAnimationFinishedHandler()
	{
		achivementMessage.gameObject.SetActive(false);

		if (reachedMilestones.Count > 0)
		{
			MilestoneReached();
		}
		else
		{
			HandleAdsBeforeEndscreen();
		}
	}

	/// <summary>
	/// Round counts include the current round, since StartGame raises the counter. Web tutorials
	/// appear on round 3 or 6 while the record is below 500, and always on round 9. Their close
	/// event then leads to the end screen instead of an ad.
	/// </summary>
	private void HandleAdsBeforeEndscreen()
	{
        // Web tutorials, replaces the other ads
        if ((mainGameManager.GetPlayerDataService().GetRecordDistance() < 500.0f &&
            (mainGameManager.GetPlayerDataService().GetRoundsPlayed() == 3 ||
             mainGameManager.GetPlayerDataService().GetRoundsPlayed() == 6)) ||
            mainGameManager.GetPlayerDataService().GetRoundsPlayed() == 9)
        {

            if (mainGameManager.GetPlayerDataService().GetRoundsPlayed() == 3)
            {
                mainGameManager.GetPlayerDataService().SetWebTutorialType(1);
                Analytics.CustomEvent("newShowWebTutorial1", new Dictionary<string, object>
                {
                    { "1_webTutorial", true },
                });
                sceneManager.ShowWebTutorial(1);
            }

            if (mainGameManager.GetPlayerDataService().GetRoundsPlayed() == 6)
            {
                // Accessory 26 is granted once, together with the second tutorial; if it is
                // already owned, the third tutorial is shown instead.
                if (mainGameManager.GetPlayerDataService().GetAvailableAccessories()[26] == 0)
                {
                    mainGameManager.GetPlayerDataService().SetWebTutorialType(2);
                    Analytics.CustomEvent("newShowWebTutorial2", new Dictionary<string, object>
                    {
                        { "1_webTutorial", true },
                    });
                    mainGameManager.GetPlayerDataService().GetAvailableAccessories()[26] = 1;
                    sceneManager.ShowWebTutorial(2);
                    mainGameManager.GetPlayerDataService().SavePlayerData();
                } else
                {
                    mainGameManager.GetPlayerDataService().SetWebTutorialType(3);
                    Analytics.CustomEvent("newShowWebTutorial3", new Dictionary<string, object>
                    {
                        { "1_webTutorial", true },
                    });
                    sceneManager.ShowWebTutorial(3);
                }
            }

            if (mainGameManager.GetPlayerDataService().GetRoundsPlayed() == 9)
            {
                mainGameManager.GetPlayerDataService().SetWebTutorialType(3);
                Analytics.CustomEvent("newShowWebTutorial3", new Dictionary<string, object>
                {
                    { "1_webTutorial", true },
                });
                sceneManager.ShowWebTutorial(3);
            }

            // Logged for every web tutorial shown, in addition to the event for its type.
            Analytics.CustomEvent("newShowWebTutorialAll", new Dictionary<string, object>
            {
                { "1_webTutorial", true },
            });

        }
		else if (mainGameManager.GetPlayerDataService().IsNoAd())
		{
			// Players with ads turned off go straight to the end screen.
			ShowEndscreen();
		}
		else if (mainGameManager.GetPlayerDataService().NextAdToPlay())
		{
			// The end screen then follows from the interstitialAdDismissed event, not from here.
			mainGameManager.GetAdService().ShowInterstitialAd();
		}
		else
		{
			ShowEndscreen();
		}
	}

	/// <summary>
	/// Each of these handlers closes one step of the chain by moving on to the end screen.
	/// </summary>
	private void OnInterstitialAdDismissed()
	{
        ShowEndscreen();
    }

    private void HandleWebTutorialonClosed()
    {
        ShowEndscreen();
    }

	private void OnRewardedVideoAdCompleted()
	{
		// Sound is turned back on before the end screen is shown.
		mainGameManager.GetAudioService().UnMute();

		ShowEndscreen();
	}

	private void OnRewardedVideoAdDismissed()
	{
		mainGameManager.GetAudioService().UnMute();

		ShowEndscreen();
	}

	/// <summary>
	/// Preloads ads for the next round: interstitials only when ads are on, rewarded video always.
	/// </summary>
	private void ShowEndscreen()
	{
		bool delay = false;
		if (!mainGameManager.GetPlayerDataService().IsNoAd())
		{
			mainGameManager.GetAdService().LoadInterstitialAds();
		}
		mainGameManager.GetAdService().LoadRewardedVideoAd();
		// delay is set true on every path, so the end screen always loads through the 0.5 s
		// Invoke.
		delay = true;

		if (delay)
		{
            LoadEndscreenWithDelay();
		}
		else
		{
            LoadEndscreen();
		}
	}

    void LoadEndscreenWithDelay()
    {
        // Invoke uses scaled time, which EndGame has set back to 1.
        Invoke("LoadEndscreen", 0.5f);
    }

    private void LoadEndscreen()
    {
        // Picks the end screen variant: the promo screen with mode 1 at maximum level, with mode 2
        // or 3 when a rewarded video is loaded, and the no-ad screen with mode 0 otherwise.
        if (mainGameManager.GetPlayerDataService().MaximumLevelReached())
        {
            sceneManager.CallEndScreenPromo();
            endScreenPromoController.GetComponent<Animator>().SetInteger("UIAnimation", 4);
            endScreenPromoController.PrepareEndScreen(true, false, 0, 1);
        }
        else if (mainGameManager.GetAdService().IsRewardedVideoAdLoaded())
        {
            if (mainGameManager.GetPlayerDataService().IsRewardVideoToDisplay())
            {
                sceneManager.CallEndScreenPromo();
                endScreenPromoController.GetComponent<Animator>().SetInteger("UIAnimation", 4);
                endScreenPromoController.PrepareEndScreen(true, false, 0, 2);
            }
            else
            {
                sceneManager.CallEndScreenPromo();
                endScreenPromoController.GetComponent<Animator>().SetInteger("UIAnimation", 4);
                endScreenPromoController.PrepareEndScreen(true, false, 0, 3);
            }
        }
        else
        {
            sceneManager.CallEndScreenNoAd();
            endScreenNoAdController.GetComponent<Animator>().SetInteger("UIAnimation", 4);
            endScreenNoAdController.PrepareEndScreen(true, false, 0, 0);
        }

        // Starts the menu camera animation together with every end screen variant.
        mainMenuCameraAnimator.SetInteger("MenuAnimation", 6);
    }

	/// <summary>
	/// Stops the round: it clears the web and forces, makes the spider kinematic, swaps the music
	/// back to the menu and stops the mower sounds. Turning play mode off ends the per-frame
	/// checks, so a game over is handled only once.
	/// </summary>
	public void EndGame()
	{
		Time.timeScale = 1.0f;
		mainGameManager.GetSpiderService().GetSpider().GetMouseClickCollider().RemoveObjects();
		mainGameManager.GetSpiderService().GetSpider().GetMouseClickCollider().ResetMouseClickColliderPosition();
		mainGameManager.GetSpiderService().GetSpider().ResetWebEndPositionToWebStartPosition();
		mainGameManager.GetSpiderService().GetSpider().SetAbsoluteForce(Vector3.zero);
		mainGameManager.GetSpiderService().GetSpider().SetRelativeForce(Vector3.zero);
		mainGameManager.GetSpiderService().GetSpider().SetKinematic();

		mainGameManager.GetAudioService().StopMusic(sceneManager.inGame.gameObject, "InGame_Music");
		mainGameManager.GetAudioService().PlayMusic(mainGameManager.gameObject, "MenuMusic");

		mainGameManager.GetAudioService().StopSound(mower.gameObject, "MowerAudio1");
		mainGameManager.GetAudioService().StopSound(mower.gameObject, "MowerAudio2");
		mainGameManager.GetAudioService().StopSound(mower.gameObject, "MowerAudio3");

		mainGameManager.GetGameService().SetPlayMode(false);
	}

	public void PauseGame()
	{
		// A time scale of 0 freezes physics and scaled timers, and turning play mode off stops the
		// Update and LateUpdate logic; ResumeGame undoes both.
		Time.timeScale = 0.0f;
		mainGameManager.GetGameService().SetPlayMode(false);
    }

	public void ResumeGame()
	{
		Time.timeScale = 1.0f;
		mainGameManager.GetGameService().SetPlayMode(true);
	}

	/// <summary>
	/// Resets every spawner for a new round; StartGame calls this after the tutorial mode is set,
	/// since the fly spawner reads it.
	/// </summary>
	private void InitSpawners()
	{
		// get spawner components, pools are resetted in the components
		var spawners = spawner.GetComponents<SpawnerRoutine>();
		foreach (var spawnerRoutine in spawners)
		{
			// Disabled spawner components are not reset.
			if (spawnerRoutine.isActiveAndEnabled)
				spawnerRoutine.ResetSpawner();
		}

		// Grass spawner init
		var subObject = spawner.Find("GrassSpawner");
		subObject = subObject.Find("GrassList");
		subObject.GetComponent<GrassListMasterData>().ResetPool();
		subObject = spawner.Find("FlySpawner");
		var flySpawners = subObject.GetComponents<FlySpawnerRoutine>();
		foreach (var flySpawner in flySpawners)
		{
			// The tutorial start coordinate is applied only for this InitSpawner call and restored
			// afterwards, so the configured value stays unchanged.
			var save = flySpawner.firstFlyCoord;
			if (mainGameManager.GetGameService().GetTutorialMode())
				flySpawner.firstFlyCoord = new Vector2(75, 15);

			// Exactly 5.0 is the value Awake sets for aspect ratios at or below 1.3, so narrow
			// screens get a raised fly height.
			if (mainCamera.GetComponent<Camera>().fieldOfView == 5.0f)
				flySpawner.heightOffset = 3.0f;
			else
				flySpawner.heightOffset = 0.0f;

			flySpawner.InitSpawner();
			flySpawner.firstFlyCoord = save;
		}

		subObject = spawner.Find("GrassLayerSpawner");
		subObject.GetComponent<GrassLayerSpawnerRoutine>().ResetSpawner();
	}

	/// <summary>
	/// Called directly in StartGame and by delayed Invoke after the launch, to end the initial
	/// push.
	/// </summary>
	private void StopSpiderInitialForce()
	{
		mainGameManager.GetSpiderService().GetSpider().SetAbsoluteForce(Vector3.zero);
	}

	/// <summary>
	/// Pauses the game and shows the in-game menu button.
	/// </summary>
	private void ShowInGameTutorial()
	{
		PauseGame();

		inGameMenuButton.SetActive(true);
	}


	//EVENTS
	// PAUSE MENU
	public void OnIngameMenuButtonPressed()
	{
    	// Plays the click sound, pauses, then opens the in-game menu.
    	mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
    	PauseGame();
    	sceneManager.CallInGameMenu();
	}

    /// <summary>
    /// Each tutorial trigger freezes time and marks the tutorial as waiting, so the next click in
    /// OnClick resumes the game.
    /// </summary>
    void HandletutorialColliderUtilEnter(GameObject aTutorialGameObject)
    {
        switch (aTutorialGameObject.name)
        {
            case "TutorialCollider1":
                Time.timeScale = 0.0f;
                // Clamps the spider down to y 5 so it is at a fixed height for the first prompt.
                if (mainGameManager.GetSpiderService().GetSpider().GetPosition().y > 5)
                {
                    mainGameManager.GetSpiderService().GetSpider().SetPosition(new Vector3(mainGameManager.GetSpiderService().GetSpider().GetPosition().x, 5.0f,
                        mainGameManager.GetSpiderService().GetSpider().GetPosition().z));
                }
                // Waits for a hit on the circle before the game resumes, and shows the first hand.
                mainGameManager.GetGameService().SetTutorialActiveMode(true);
                mainGameManager.GetGameService().SetTutorialWaitForCircleHit(true);
                tutorialObjects.transform.Find("TutorialHand1").gameObject.SetActive(true);
                break;
            case "TutorialCollider2":
                Time.timeScale = 0.0f;
                mainGameManager.GetGameService().SetTutorialActiveMode(true);
                // The second text is placed relative to the spider using the fly and text offsets,
                // and any click dismisses it.
                tutorialObjects.transform.Find("TutorialText2").position =
                    mainGameManager.GetSpiderService().GetSpider().GetPosition() + tutorialFlyOffset + tutorialText2Offset;
                tutorialObjects.transform.Find("TutorialText2").gameObject.SetActive(true);
                break;
            case "TutorialCollider3":
                Time.timeScale = 0.0f;
                mainGameManager.GetGameService().SetTutorialActiveMode(true);
                mainGameManager.GetGameService().SetTutorialWaitForCircleHit(true);
                // Spawns the tutorial fly near the spider and places the hand and text beside it;
                // this prompt also needs a circle hit.
                DynamicObjectsManager.CreateInstance(tutorialFlyPrefab,
                    mainGameManager.GetSpiderService().GetSpider().GetPosition() + tutorialFlyOffset, Quaternion.Euler(Vector3.zero));
                tutorialObjects.transform.Find("TutorialHand3").position =
                    mainGameManager.GetSpiderService().GetSpider().GetPosition() + tutorialFlyOffset + tutorialHandOffset;
                tutorialObjects.transform.Find("TutorialHand3").gameObject.SetActive(true);
                tutorialObjects.transform.Find("TutorialText3").position =
                    mainGameManager.GetSpiderService().GetSpider().GetPosition() + tutorialFlyOffset + tutorialText3Offset;
                tutorialObjects.transform.Find("TutorialText3").gameObject.SetActive(true);
                break;
            case "TutorialCollider4":
                // Runs once per round even if the spider re-enters the trigger.
                if (!tutorialCollider4Entered)
                {
                    tutorialCollider4Entered = true;

					Time.timeScale = 0.0f;
                    mainGameManager.GetGameService().SetTutorialActiveMode(true);
                    // Turning tutorial mode off here makes trembling and normal clicking apply
                    // from the next click onward.
                    mainGameManager.GetGameService().SetTutorialMode(false);
                    Transform tutorialText4 = tutorialObjects.transform.Find("TutorialText4");
                    tutorialText4.position = new Vector3(mainGameManager.GetSpiderService().GetSpider().GetPosition().x +
                        4.0f, mainGameManager.GetSpiderService().GetSpider().GetPosition().y + 2.0f, 0.0f);
                    tutorialText4.gameObject.SetActive(true);

					// Shows the in-game menu button alongside the last tutorial text.
					inGameMenuButton.SetActive(true);
                }
                break;
        }
    }

    /// <summary>
    /// Leaving a trigger hides its text and disables the trigger, so each prompt fires only once
    /// per round.
    /// </summary>
    void HandletutorialColliderUtilExit(GameObject aTutorialGameObject)
    {
        switch(aTutorialGameObject.name)
        {
            case "TutorialCollider1":
                tutorialObjects.transform.Find("TutorialText1").gameObject.SetActive(false);
                aTutorialGameObject.SetActive(false);
                break;
            case "TutorialCollider2":
                tutorialObjects.transform.Find("TutorialText2").gameObject.SetActive(false);
                aTutorialGameObject.SetActive(false);
                break;
            case "TutorialCollider3":
                tutorialObjects.transform.Find("TutorialText3").gameObject.SetActive(false);
                aTutorialGameObject.SetActive(false);
                break;
            case "TutorialCollider4":
                aTutorialGameObject.SetActive(false);
                break;
        }
    }
}
