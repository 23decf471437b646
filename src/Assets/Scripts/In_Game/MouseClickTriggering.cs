using UnityEngine;
using System.Collections.Generic;

// The click collider: a trigger capsule (its radius is the auto-target) at the point the player taps. The
// spider's web flies there; it connects to a grass "Web Connection Point" in reach and the spider swings on
// it, or it scoops a fly in reach back to the spider to be eaten, or it comes back empty. When the collider
// moves away from the grass the spider hangs on, the web lets go.
public class MouseClickTriggering : MonoBehaviour
{
	private MainGameManager mainGameManager;

	public float eatingTime = 0.5f;

	private Vector3 restPosition;
	private Vector3 webTarget;
	private bool shootingWeb;
	private bool webArrived;
	private bool webReturning;
	private Collider webConnectionCollider;
	private float ropeLength;
	private GameObject scoopedFly;
	private bool eating;
	private float eatingEndTime;

	private List< Collider > grassInReach = new List< Collider >();
	private List< Collider > fliesInReach = new List< Collider >();

	void Awake()
	{
		mainGameManager = MainGameManager.GetMainGameManager();
		// ResetMouseClickColliderPosition puts the collider back at this point, where it stood
		// when the scene loaded.
		restPosition = transform.position;
	}

	void OnTriggerEnter( Collider other )
	{
		// the layer is checked before the name, so an object on the Fly layer only ever counts as
		// a fly.
		if( other.gameObject.layer == LayerMask.NameToLayer( "Fly" ) )
		{
			fliesInReach.Add( other );
		}
		else if( other.name == "Web Connection Point" )
		{
			grassInReach.Add( other );
		}
	}

	void OnTriggerExit( Collider other )
	{
		// Remove on a list that lacks the collider does nothing, so both lists can be cleared
		// without knowing which one held it.
		fliesInReach.Remove( other );
		grassInReach.Remove( other );

		// the web lets go only when the grass it hangs on leaves the click collider; leaving flies
		// or other grass does not release it.
		if( other == webConnectionCollider )
		{
			ReleaseWeb();
		}
	}

	void FixedUpdate()
	{
		// while play mode is off, the web, the swing and the eating timer all stay where they are.
		if( !mainGameManager.GetGameService().GetPlayMode() )
		{
			return;
		}

		Spider spider = mainGameManager.GetSpiderService().GetSpider();

		if( shootingWeb )
		{
			ExpandWeb( spider );
		}
		else if( webReturning )
		{
			RetractWeb( spider );
		}

		if( webConnectionCollider != null )
		{
			Swing( spider );
		}

		// the joint is removed before the fly is pooled or destroyed, so the spider never stays
		// joined to a fly that is gone.
		if( eating && Time.time >= eatingEndTime )
		{
			spider.RemoveFixedJoint();
			ReturnFly();
			eating = false;
		}
	}

	public void ShootWeb( Vector3 aTarget )
	{
		webTarget = aTarget;
		shootingWeb = true;
		webArrived = false;
		webReturning = false;
		// a new shot starts again from the web start, even when the web was still on its way back.
		mainGameManager.GetSpiderService().GetSpider().ResetWebEndPositionToWebStartPosition();
	}

	private void ExpandWeb( Spider aSpider )
	{
		// what is in reach is known once the physics has seen the collider at the target
		if( webArrived )
		{
			shootingWeb = false;
			webArrived = false;
			CatchInReach( aSpider );
			return;
		}

		Vector3 toTarget = webTarget - aSpider.GetWebEndPosition();
		float step = mainGameManager.GetPlayerDataService().webExpansionSpeed * Time.fixedDeltaTime;

		// the length after this step is tested. For example, with a length of 9.5, a step of 1 and
		// a maximum of 10, the web turns back instead of growing past the maximum.
		if( Vector3.Distance( aSpider.GetWebStartPosition(), aSpider.GetWebEndPosition() ) + step > mainGameManager.GetPlayerDataService().webMaxLength )
		{
			shootingWeb = false;
			webReturning = true;
		}
		else if( toTarget.magnitude <= step )
		{
			// when the target is within one step, the web snaps onto it. Catching waits until the
			// next FixedUpdate.
			aSpider.SetWebEndPosition( webTarget );
			webArrived = true;
		}
		else
		{
			aSpider.AddVectorToWebEndPosition( toTarget.normalized * step );
		}
	}

	// a collider switched off inside the click collider sends no exit and may be back elsewhere: only one in
	// reach of the target counts
	private Collider NearestToTarget( List< Collider > aColliders )
	{
		Collider nearest = null;
		foreach( Collider candidate in aColliders )
		{
			// reach is measured in x and y only, against the capsule radius.
			if( candidate != null && candidate.gameObject.activeInHierarchy &&
			   Vector2.Distance( candidate.transform.position, webTarget ) <= GetComponent< CapsuleCollider >().radius &&
			   ( nearest == null || Vector3.Distance( candidate.transform.position, webTarget ) < Vector3.Distance( nearest.transform.position, webTarget ) ) )
			{
				nearest = candidate;
			}
		}
		return nearest;
	}

	private void CatchInReach( Spider aSpider )
	{
		Collider fly = NearestToTarget( fliesInReach );
		Collider grass = NearestToTarget( grassInReach );

		// a fly in reach wins over grass in reach.
		if( fly != null )
		{
			scoopedFly = fly.gameObject;
			webReturning = true;
			mainGameManager.GetAudioService().PlaySound( aSpider.GetSpiderPhysicalBody().gameObject, "AudioFlyout" + Random.Range( 1, 5 ) );
		}
		else if( grass != null )
		{
			webConnectionCollider = grass;
			Vector3 anchor = grass.transform.position;
			// the anchor is moved to the spider's depth so the rope length is measured in the
			// swing plane.
			anchor.z = aSpider.GetPosition().z;
			ropeLength = Vector3.Distance( aSpider.GetPosition(), anchor );
		}
		else
		{
			webReturning = true;
		}
	}

	private void RetractWeb( Spider aSpider )
	{
		Vector3 toStart = aSpider.GetWebStartPosition() - aSpider.GetWebEndPosition();
		float step = mainGameManager.GetPlayerDataService().webExpansionSpeed * Time.fixedDeltaTime;

		if( toStart.magnitude <= step )
		{
			aSpider.ResetWebEndPositionToWebStartPosition();
			webReturning = false;
			if( scoopedFly != null )
			{
				EatFly( aSpider );
			}
		}
		else
		{
			aSpider.AddVectorToWebEndPosition( toStart.normalized * step );
			if( scoopedFly != null )
			{
				// the scooped fly rides on the web end all the way back.
				scoopedFly.transform.position = aSpider.GetWebEndPosition();
			}
		}
	}

	// the fly reaches the spider: it counts, gives energy, and is held while the spider eats it
	private void EatFly( Spider aSpider )
	{
		InGameController inGameController = SceneManager_InGame.GetSceneManager().inGameController;
		inGameController.IncreaseFliesSnapped();
		if( mainGameManager.GetSpiderService().DoExtraCatch() )
		{
			inGameController.IncreaseFliesSnapped();
		}
		aSpider.IncreaseSwingEnergy( mainGameManager.GetPlayerDataService().flyEnergyBoost );

		// the fly stays joined to the spider until eatingTime has passed.
		aSpider.ConnectRigidbodyToFixedJoint( scoopedFly.GetComponent< Rigidbody >() );
		mainGameManager.GetAudioService().PlaySound( aSpider.GetSpiderPhysicalBody().gameObject, "AudioEat" + Random.Range( 1, 4 ) );
		aSpider.transform.Find( "SpiderFur" ).GetComponent< Animator >().SetBool( "Eat", true );

		eating = true;
		// for example, eating that starts at 12.0 with eatingTime 0.5 ends in the first
		// FixedUpdate at 12.5 or later.
		eatingEndTime = Time.time + eatingTime;
	}

	// the fly goes back to its pool, or, when it was made for the tutorial, away
	private void ReturnFly()
	{
		InGameController inGameController = SceneManager_InGame.GetSceneManager().inGameController;
		// the spawner no longer tracks the fly once it has been eaten.
		inGameController.spawner.Find( "FlySpawner" ).GetComponent< FlySpawnerRoutine >().GetFliesPool().Remove( scoopedFly );

		// a fly counts as pooled only when its parent has a DynamicObjectsManager; an unparented
		// fly is destroyed.
		DynamicObjectsManager pool = scoopedFly.transform.parent == null ? null : scoopedFly.transform.parent.GetComponent< DynamicObjectsManager >();
		if( pool != null )
		{
			pool.ReleaseToPool( scoopedFly );
		}
		else
		{
			DynamicObjectsManager.DestroyInstance( scoopedFly );
		}
		scoopedFly = null;
	}

	// the web holds the spider at its length; its relative force pushes it along the swing while it has energy
	private void Swing( Spider aSpider )
	{
		// grass switched off sends no trigger exit, so the web is released here.
		if( !webConnectionCollider.gameObject.activeInHierarchy )
		{
			ReleaseWeb();
			return;
		}

		Rigidbody body = aSpider.GetSpiderPhysicalBody().GetComponent< Rigidbody >();
		Vector3 anchor = webConnectionCollider.transform.position;
		anchor.z = body.position.z;
		Vector3 rope = body.position - anchor;

		// the rope only stops the spider from moving farther out; a shorter distance leaves it
		// slack.
		if( rope.magnitude > ropeLength )
		{
			body.position = anchor + rope.normalized * ropeLength;
			float outward = Vector3.Dot( body.velocity, rope.normalized );
			if( outward > 0 )
			{
				// only the outward part of the velocity is removed. For example, velocity (3,-2)
				// on a rope pointing (0,-1) becomes (3,0).
				body.velocity = body.velocity - rope.normalized * outward;
			}
		}

		// the angle is 0 when the spider hangs straight below the anchor; a rope of (1,-1) gives
		// 45.
		float angle = Mathf.Atan2( rope.x, -rope.y ) * Mathf.Rad2Deg;
		aSpider.Rotate( new Vector3( 0, 0, angle - aSpider.GetSpiderPhysicalBody().eulerAngles.z ) );

		if( aSpider.GetRemainingSwingEnergy() > 0 )
		{
			aSpider.SetRelativeForce( new Vector3( mainGameManager.GetPlayerDataService().swingPower + mainGameManager.GetPlayerDataService().GetBaseSwingPower(), 0, 0 ) );
			aSpider.DecreaseSwingEnergy( mainGameManager.GetPlayerDataService().swingEnergyDrainRatio * Time.fixedDeltaTime );
		}
		else
		{
			aSpider.SetRelativeForce( Vector3.zero );
		}

		// the drawn web end follows the grass, even if the grass moves.
		aSpider.SetWebEndPosition( webConnectionCollider.transform.position );
		aSpider.CalculateSpiderSpeedFixed();
	}

	private void ReleaseWeb()
	{
		webConnectionCollider = null;
		Spider spider = mainGameManager.GetSpiderService().GetSpider();
		spider.SetRelativeForce( Vector3.zero );
		spider.ResetWebEndPositionToWebStartPosition();
	}

	public Collider GetWebConnectionCollider()
	{
		return webConnectionCollider;
	}

	public bool SpiderIsSwinging()
	{
		return webConnectionCollider != null;
	}

	public bool SpiderIsFalling()
	{
		// falling means not on a web and moving downwards; rising without a web is neither
		// swinging nor falling.
		return webConnectionCollider == null && mainGameManager.GetSpiderService().GetSpider().GetSpiderPhysicalBody().GetComponent< Rigidbody >().velocity.y < 0;
	}

	public bool ShootingWeb()
	{
		return shootingWeb;
	}

	public bool ScoopingFly()
	{
		return scoopedFly != null;
	}

	// lets go of the web and of a fly on its way or being eaten
	public void RemoveObjects()
	{
		// the flags are cleared first so that FixedUpdate neither grows nor retracts a web after
		// this call.
		shootingWeb = false;
		webArrived = false;
		webReturning = false;
		if( webConnectionCollider != null )
		{
			ReleaseWeb();
		}
		if( scoopedFly != null )
		{
			mainGameManager.GetSpiderService().GetSpider().RemoveFixedJoint();
			ReturnFly();
		}
		eating = false;
	}

	public void ResetMouseClickColliderPosition()
	{
		transform.position = restPosition;
	}
}
