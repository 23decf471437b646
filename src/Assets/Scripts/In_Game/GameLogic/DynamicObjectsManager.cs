/*
 * Each pool registers itself in Awake under its prefab's name. GetFormPool reuses the most
 * recently freed copy, or instantiates a new copy under the pool's transform. ReleaseToPool
 * deactivates a copy and marks it free. ResetGameObjectPools frees every copy of every pool. A
 * separate static list tracks objects made with CreateInstance, and RemoveInstantiatedObjects
 * destroys them all except the two spiders.
 */
using UnityEngine;
using System.Collections.Generic;

// A pool of copies of one prefab, found by the prefab's name; the copies are named uniquely (name + number).
// Also keeps the objects made during play (CreateInstance) so a new round can remove them.
public class DynamicObjectsManager : MonoBehaviour
{
	private static Dictionary< string, DynamicObjectsManager > poolManagers = new Dictionary< string, DynamicObjectsManager >();
	private static List< GameObject > instances = new List< GameObject >();

	public GameObject prefab;

	private List< GameObject > pooledObjects = new List< GameObject >();
	private List< GameObject > freeObjects = new List< GameObject >();

	void Awake()
	{
		// A later pool for a prefab with the same name replaces the earlier one in the lookup.
		poolManagers[ prefab.name ] = this;
	}

	void OnDestroy()
	{
		// The entry is removed only if it still points at this pool, so destroying a replaced pool
		// leaves its successor registered.
		if( poolManagers.ContainsKey( prefab.name ) && poolManagers[ prefab.name ] == this )
		{
			poolManagers.Remove( prefab.name );
		}
	}

	public static DynamicObjectsManager GetGameObjectPoolManagerByName( string aPrefabName )
	{
		// An unknown name throws KeyNotFoundException rather than returning null.
		return poolManagers[ aPrefabName ];
	}

	public GameObject GetFormPool()
	{
		GameObject pooledObject;
		if( freeObjects.Count > 0 )
		{
			// Copies are taken from the end of the list, so the copy freed last is reused first.
			pooledObject = freeObjects[ freeObjects.Count - 1 ];
			freeObjects.RemoveAt( freeObjects.Count - 1 );
		}
		else
		{
			pooledObject = Instantiate( prefab, transform );
			// Copies are never removed from pooledObjects, so the count gives unique numbers: the
			// third copy of a prefab named "Fly" is named "Fly2", because Count is 2 before the
			// Add.
			pooledObject.name = prefab.name + pooledObjects.Count;
			pooledObjects.Add( pooledObject );
		}
		pooledObject.SetActive( true );
		return pooledObject;
	}

	public void ReleaseToPool( GameObject aPooledObject )
	{
		// This guard makes releasing twice harmless; otherwise the copy would be listed twice and
		// handed out to two users.
		if( !freeObjects.Contains( aPooledObject ) )
		{
			aPooledObject.SetActive( false );
			freeObjects.Add( aPooledObject );
		}
	}

	public static void ResetGameObjectPools()
	{
		foreach( DynamicObjectsManager poolManager in poolManagers.Values )
		{
			foreach( GameObject pooledObject in poolManager.pooledObjects )
			{
				// Copies that are already free are skipped by ReleaseToPool's check.
				poolManager.ReleaseToPool( pooledObject );
			}
		}
	}

	public static GameObject CreateInstance( GameObject aPrefab, Vector3 aPosition, Quaternion aRotation )
	{
		GameObject instance = Instantiate( aPrefab, aPosition, aRotation );
		instances.Add( instance );
		return instance;
	}

	public static void DestroyInstance( GameObject anInstance )
	{
		instances.Remove( anInstance );
		Destroy( anInstance );
	}

	// removes the objects made during play, except the spiders SpiderService keeps
	public static void RemoveInstantiatedObjects()
	{
		SpiderService spiderService = MainGameManager.GetMainGameManager().GetSpiderService();
		// The loop runs over a copy of the list because DestroyInstance removes entries from it.
		foreach( GameObject instance in instances.ToArray() )
		{
			if( instance != spiderService.GetSpider().gameObject && instance != spiderService.GetMainMenuSpiderModel().gameObject )
			{
				DestroyInstance( instance );
			}
		}
	}
}
