/*
 * Moves the lawn mower along x while the game service reports play mode. It speeds up the further
 * the spider is ahead and the longer the run. Spider contact marks a catch; any other trigger
 * contact asks GrassListMasterData to release grass with that name. ResetMowerStartDelayTimer
 * holds the mower still for mowerStartDelayTime.
 */
using UnityEngine;

public class Mower : MonoBehaviour
{
	private MainGameManager mainGameManager;
	public InGameController inGameController;
	public GrassListMasterData grassListMasterData;

	public float mowerMinSpeed;
	public float mowerMaxSpeed;
	public float mowerSpeedRatio;
	public float mowerMinSpeedRatio = 1000f;
	public float mowerMaxSpeedRatio = 10000f;
	public float mowerStartDelayTime;
	/// <summary>
	/// The mower does not move before this Time.time value. It starts at 0, so without a reset the
	/// mower moves at once.
	/// </summary>
	private float mowerStartTimer;

	private Transform mowerBody;
	
	void Awake()
	{
		mainGameManager = MainGameManager.GetMainGameManager();
		mowerBody = transform;
	}
	
	void Update()
	{
		if( mainGameManager.GetGameService().GetPlayMode() )
		{
			MoveLawnMower();
		}
	}

	// the mower catches the spider (no revive then) and mows the grass it reaches
	void OnTriggerEnter( Collider other )
	{
		if( other.tag == "SpiderPhysicalBody" )
		{
			inGameController.SetCatchedByMower();
			mainGameManager.GetSpiderService().GetSpider().GetMouseClickCollider().RemoveObjects();
		}
		else
		{
			// Other contacts release the grass whose pooled object has this collider's name.
			grassListMasterData.SearchForGrassToBeReleased( other.name );
		}
	}

	public void SetPosition( Vector3 aPosition )
	{
		mowerBody.position = aPosition;
	}
	
	public Vector3 GetPosition()
	{
		return mowerBody.position;
	}
	
	private void MoveLawnMower()
	{
		if( Time.time > mowerStartTimer )
		{
			// Speed is the x gap to the spider times (mowerSpeedRatio + distance/50000). It is
			// then clamped between mowerMinSpeed + distance/mowerMinSpeedRatio and mowerMaxSpeed +
			// distance/mowerMaxSpeedRatio. With gap 10, ratio 0.5, distance 5000, min 2 and max 8,
			// the raw speed is 6 and the bounds are 7 and 8.5, so the speed is 7.
			float mowerSpeed = Mathf.Abs( mainGameManager.GetSpiderService().GetSpider().GetPosition().x - mowerBody.position.x ) * ( mowerSpeedRatio + ( inGameController.GetDistanceMade() / 50000f ) );
			
			if( mowerSpeed < mowerMinSpeed + inGameController.GetDistanceMade() / mowerMinSpeedRatio ) mowerSpeed = mowerMinSpeed + inGameController.GetDistanceMade() / mowerMinSpeedRatio;
			if( mowerSpeed > mowerMaxSpeed + inGameController.GetDistanceMade() / mowerMaxSpeedRatio ) mowerSpeed = mowerMaxSpeed + inGameController.GetDistanceMade() / mowerMaxSpeedRatio;
			
			// Only x changes; y and z keep whatever SetPosition last gave.
			mowerBody.position = new Vector3( mowerBody.position.x + ( Time.deltaTime * mowerSpeed ), mowerBody.position.y, mowerBody.position.z );
		}
	}
	
	public void ResetMowerStartDelayTimer()
	{
		mowerStartTimer = Time.time + mowerStartDelayTime;
	}
}
