/*
 * Keeps grass spawn points sorted by x and shows pooled grass objects only inside a moving window.
 * The list is extended indefinitely by copying the original points further to the right. Init must
 * run before AddGrass, SortLists before the window scans because they rely on ascending x, and
 * SaveInitialListSize before the list first extends. CheckAndActivate takes objects from the
 * DynamicObjectsManager pool as points enter the window and returns those left behind. Mower calls
 * SearchForGrassToBeReleased for grass it touches. Positions, rotations, tip positions and pool
 * slots are parallel lists that must stay index-aligned.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrassListMasterData : MonoBehaviour
{
	DynamicObjectsManager gameObjectPoolManager;
	public GameObject pooledGrassPrefab;
	public float minGrassSpawnRadius;

	public Mower mower;

	List< Vector3 > grassPositions;
	List< Quaternion > grassRotations;
	List< Vector2 > grassTipPositions;
	
	/// <summary>
	/// The active pooled object for each spawn point, or null when nothing is shown there.
	/// </summary>
	List< GameObject > grassPool;
	int initialListSize;
	/// <summary>
	/// Highest index activated so far. The backward scan starts here and the forward scan starts
	/// just after it.
	/// </summary>
	int lastActive;
	float mostRightGrassXCoordinate;

	void Start()
	{
		gameObjectPoolManager = DynamicObjectsManager.GetGameObjectPoolManagerByName( pooledGrassPrefab.name );
	}
	
	public void Init()
	{
		grassPositions = new List< Vector3 >();
		grassRotations = new List< Quaternion >();
		grassTipPositions = new List< Vector2 >();

		
		grassPool = new List< GameObject >();
	}
	
	public void AddGrass( Vector3 aPosition, Quaternion aRotation,Vector2 aGrassTipPosition )
	{
		grassPositions.Add( aPosition );
		grassRotations.Add( aRotation );
		grassTipPositions.Add( aGrassTipPosition );
		
		
		grassPool.Add( null );

		if( mostRightGrassXCoordinate < aPosition.x )
		{
			mostRightGrassXCoordinate = aPosition.x;
		}
	}
	
	/// <summary>
	/// Selection sort by ascending x that moves rotations and tip positions along with their
	/// positions. Only a strictly smaller x replaces the current minimum, so ties keep their
	/// insertion order.
	/// </summary>
	public void SortLists()
	{
		List< Vector3 > newGrassPositions = new List< Vector3 >();
		List< Quaternion > newGrassRotations = new List< Quaternion >();
		List< Vector2 > newGrassTipPositions = new List< Vector2 >();

		while( grassPositions.Count > 0 )
		{
			Vector3 minV3 = grassPositions[ 0 ];
			int minIndex = 0;
			
			for( int i = 1; i < grassPositions.Count; i++ )
			{
				if( minV3.x > grassPositions[ i ].x )
				{
					minV3 = grassPositions[ i ];
					minIndex = i;
				}
			}
			
			newGrassPositions.Add( minV3 );
			newGrassRotations.Add( grassRotations[ minIndex ] );
			newGrassTipPositions.Add( grassTipPositions[ minIndex ] );
			
			grassPositions.RemoveAt( minIndex );
			grassRotations.RemoveAt( minIndex );
			grassTipPositions.RemoveAt( minIndex );
		}
		
		grassPositions = newGrassPositions;
		grassRotations = newGrassRotations;
		grassTipPositions = newGrassTipPositions;
	}

	/// <summary>
	/// This count sets how many entries each extension copies. It defaults to 0, and if it is still
	/// 0 when the last point activates, nothing is appended.
	/// </summary>
	public void SaveInitialListSize()
	{
		initialListSize = grassPositions.Count;
	}
	
	public Vector3 GetGrassPosition( int index )
	{
		return grassPositions[ index ];
	}
	
	public Quaternion GetGrassRotation( int index )
	{
		return grassRotations[ index ];
	}

	public Vector2 GetGrassTipPosition( int index )
	{
		return grassTipPositions[ index ];
	}

	public int GetListsCount()
	{
		return grassPositions.Count;
	}
	
	/// <summary>
	/// Points are wanted between checkXPosition - checkWindowBackward and checkXPosition +
	/// checkWindowForward.
	/// </summary>
	public void CheckAndActivate( float checkXPosition, float checkWindowForward, float checkWindowBackward )
	{
		int maxCount = 20;

		// Scans back from lastActive. Objects behind the window are returned to the pool. Inactive
		// points still ahead of the mower's collider centre are spawned again, so only grass the
		// mower has passed stays empty.
		for( int i = lastActive; i >= 0; i-- )
		{
			if( grassPositions[ i ].x < checkXPosition - checkWindowBackward )
			{
				if( grassPool[ i ] != null )
				{
					if( maxCount < 20 )
					{
						Debug.Log( "ISSUE" );
					}

					ClearGrassAsUsedForGrassPosition( i );
				}
				else
				{
					// Counts inactive points behind the window, consecutive or not. After 20 of
					// them the scan stops, which bounds its cost as the list grows.
					maxCount--;

					if( maxCount == 0 )
					{
						break;
					}
				}
			}
			else if( grassPositions[ i ].x > mower.GetPosition().x + mower.GetComponent< BoxCollider >().center.x &&
			        grassPool[ i ] == null )
			{
				SetGrassAsUsedForGrassPosition( i );
			}
		}

		// Activates new points ahead in ascending order. The break relies on sorted x. The loop
		// bound is re-read on each pass, so points appended during this loop are reached.
		for( int i = lastActive + 1; i < grassPositions.Count; i++ )
		{
			if( grassPositions[ i ].x > checkXPosition + checkWindowForward )
			{
				break;
			}

			SetGrassAsUsedForGrassPosition( i );
		}
	}

	/// <summary>
	/// Releases only the highest-index active object with the given name, then stops.
	/// </summary>
	public void SearchForGrassToBeReleased( string aGrassName )
	{
		for( int i = grassPool.Count - 1; i >= 0; i-- )
		{
			if( grassPool[ i ] != null &&
			   grassPool[ i ].name == aGrassName )
			{
				ClearGrassAsUsedForGrassPosition( i );
				return;
			}
		}
	}
	
	private void ClearGrassAsUsedForGrassPosition( int index )
	{
		gameObjectPoolManager.ReleaseToPool( grassPool[ index ] );
		grassPool[ index ] = null;
	}
	
	private void SetGrassAsUsedForGrassPosition( int index )
	{
		// Overwrites the slot without releasing anything. Both callers only reach slots that are
		// null: one checks for null, and the other only visits indices above lastActive.
		grassPool[ index ] = gameObjectPoolManager.GetFormPool();
		grassPool[ index ].transform.position = grassPositions[ index ];
		grassPool[ index ].transform.rotation = grassRotations[ index ];
		
		if( index > lastActive )
		{
			lastActive = index;
		}

		for( int i = index; i > 0; i-- )
		{
			if( grassPool[ index ] == null )
			{
				Debug.Log( "Null!" );
			}
		}

		// Reaching the final point appends shifted copies of the first initialListSize entries, so
		// the spawn list never runs out.
		if( lastActive == grassPositions.Count - 1 )
		{
			// Add duplicates to end of list on last grass
			for( int i = 0; i < initialListSize; i++ )
			{
				// Add positions
				Vector3 newGrassPosition =  grassPositions[ i ];

				// The new x is last x + minGrassSpawnRadius + original x. With originals at 0, 2
				// and 5, radius 1 and last x 5, the copies land at 6, 8 and 11; the next extension
				// gives 12, 14 and 17. The order stays ascending while the smallest original x is
				// at least -minGrassSpawnRadius.
				newGrassPosition.x = grassPositions[ lastActive ].x + minGrassSpawnRadius + newGrassPosition.x;

				grassPositions.Add( newGrassPosition );

			}
			
			// Add rotations
			for( int i = 0; i < initialListSize; i++ )
			{
				grassRotations.Add( grassRotations [ i ] );
			}
			
			// Add tip positions
			for( int i = 0; i < initialListSize; i++ )
			{
				grassTipPositions.Add( grassTipPositions[ i ] );
			}
				
			// Add pool
			for( int i = 0; i < initialListSize; i++ )
			{
				grassPool.Add( null );
			}
		}
	}
	
	/// <summary>
	/// Clears the slots without calling ReleaseToPool and keeps any appended entries.
	/// </summary>
	public void ResetPool()
	{
		// A value of -1 makes the next CheckAndActivate skip the backward scan and start
		// activating from index 0.
		lastActive = -1;
		
		for( int i = 0; i < grassPool.Count; i++ )
		{
			if( grassPool[ i ] != null )
			{
				grassPool[ i ] = null;
			}
		}
	}
}
