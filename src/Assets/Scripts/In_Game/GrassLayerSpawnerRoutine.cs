/*
 * Keeps a strip of parallax layers ahead of the spider using three object pools, one per prefab.
 * Two parallel lists hold the active layers from left to right and the number of the pool each
 * came from, so every add or remove must touch both. ResetSpawner seeds one layer at the start
 * coordinate and has to run before play mode, because the update path needs a non-empty list.
 * After that, each play-mode frame releases layers far behind the spider from the front and
 * appends random layers at the back until the strip reaches triggerDistance past the spider.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrassLayerSpawnerRoutine : SpawnerRoutine
{
    private MainGameManager mainGameManager;
    private DynamicObjectsManager gameObjectPoolManager1;
    private DynamicObjectsManager gameObjectPoolManager2;
    private DynamicObjectsManager gameObjectPoolManager3;

    public Transform spawnerPrefab1;
    public Transform spawnerPrefab2;
    public Transform spawnerPrefab3;

    public float triggerDistance;
    private float mostRightSpawnerXCoord;

    public float spawnStartXCoordinate;
    public float spawnYCoordinate;
    public float spawnZCoordinate;

    /**
     * Number of Parrallax Layers spawned at the start of the game
     */
    public int spawnedStartLayerCount;

    /// <summary>
    /// Active layers ordered by x, since each new one is placed one width right of the last.
    /// </summary>
    List<GameObject> objectPool;
    /// <summary>
    /// Pool number, 1 to 3, for the layer at the same index in objectPool; it picks which manager
    /// gets the object back.
    /// </summary>
    List<int> objectTypePool;

    void Start ()
    {
        mainGameManager = MainGameManager.GetMainGameManager();
        gameObjectPoolManager1 = DynamicObjectsManager.GetGameObjectPoolManagerByName(spawnerPrefab1.name);
        gameObjectPoolManager2 = DynamicObjectsManager.GetGameObjectPoolManagerByName(spawnerPrefab2.name);
        gameObjectPoolManager3 = DynamicObjectsManager.GetGameObjectPoolManagerByName(spawnerPrefab3.name);
        objectPool = new List<GameObject>();
        objectTypePool = new List<int>();
	}
	
	void Update ()
    {
        if (mainGameManager.GetGameService().GetPlayMode())
        {
            CheckAndActivate();
        }
    }

    /**
     * Release objest that are in pool but not visible and spawn new objects if needed
     */
    private void CheckAndActivate()
    {
        // An empty list means ResetSpawner has not run; nothing is released or spawned then.
        if (objectPool.Count == 0)
        {
            Debug.Log("Error");
        }
        else
        {
            // Check if layers are behind us and release from pool
            while ((objectPool.Count > 0))
            {
                // Only the front is tested because the list is sorted by x, so the first layer not
                // far enough behind ends the loop. A layer is released once it is more than three
                // trigger distances left of the spider.
                if ((objectPool[0].transform.position.x + (3f * triggerDistance)) < mainGameManager.GetSpiderService().GetSpider().GetPosition().x)
                {
                    switch (objectTypePool[0])
                    {
                        case 1:
                            gameObjectPoolManager1.ReleaseToPool(objectPool[0]);
                            break;
                        case 2:
                            gameObjectPoolManager2.ReleaseToPool(objectPool[0]);
                            break;
                        case 3:
                            gameObjectPoolManager3.ReleaseToPool(objectPool[0]);
                            break;
                        default:
                            break;
                    }
                    objectPool.RemoveAt(0);
                    objectTypePool.RemoveAt(0);
                }
                else
                {
                    break;
                }
            }
            // Spawn new objects while spider comes near
            while ((objectPool[objectPool.Count - 1].transform.position.x) < (mainGameManager.GetSpiderService().GetSpider().GetPosition().x + triggerDistance))
            {
                //Randomize which spawner is taken
                switch (Random.Range(1, 4))
                {
                    // Random.Range over ints excludes 4, so the cases are 1, 2 and 3. The
                    // enclosing loop can add several layers in one frame: with the last layer at
                    // 30, a width of 10, the spider at 25 and triggerDistance 20, layers go to 40
                    // and 50, then 50 is not below 45 and it stops.
                    case 1:
                        {
                            Transform newGroundSpawner = gameObjectPoolManager1.GetFormPool().transform;
                            objectTypePool.Add(1);
                            // The step uses prefab 1's x scale for all three types.
                            newGroundSpawner.position = new Vector3(((objectPool[objectPool.Count - 1].transform.position.x) + spawnerPrefab1.transform.localScale.x), spawnYCoordinate, spawnZCoordinate);
                            objectPool.Add(newGroundSpawner.gameObject);
                        }
                        break;
                    case 2:
                        {
                            Transform newGroundSpawner = gameObjectPoolManager2.GetFormPool().transform;
                            objectTypePool.Add(2);
                            newGroundSpawner.position = new Vector3(((objectPool[objectPool.Count - 1].transform.position.x) + spawnerPrefab1.transform.localScale.x), spawnYCoordinate, spawnZCoordinate);
                            objectPool.Add(newGroundSpawner.gameObject);
                        }
                        break;
                    case 3:
                        {
                            Transform newGroundSpawner = gameObjectPoolManager3.GetFormPool().transform;
                            objectTypePool.Add(3);
                            newGroundSpawner.position = new Vector3(((objectPool[objectPool.Count - 1].transform.position.x) + spawnerPrefab1.transform.localScale.x), spawnYCoordinate, spawnZCoordinate);
                            objectPool.Add(newGroundSpawner.gameObject);
                        }
                        break;
                    default:
                        {
                            Transform newGroundSpawner = gameObjectPoolManager1.GetFormPool().transform;
                            objectTypePool.Add(1);
                            newGroundSpawner.position = new Vector3(((objectPool[objectPool.Count - 1].transform.position.x) + spawnerPrefab1.transform.localScale.x), spawnYCoordinate, spawnZCoordinate);
                            objectPool.Add(newGroundSpawner.gameObject);
                        }
                        break;
                }
            }
        }
    }

    /**
     * Resets just one spawner so the other one in objectPool can be accessed
     * If the spider starts moving, the spawner will progress on its own
     */
    public override void ResetSpawner()
    {
        // Clears both lists without returning their objects to the pools, then seeds a single
        // type-1 layer at the start position.
        objectPool.Clear();
        objectTypePool.Clear();

        Transform newGroundSpawner = gameObjectPoolManager1.GetFormPool().transform;
        newGroundSpawner.position = new Vector3(spawnStartXCoordinate, spawnYCoordinate, spawnZCoordinate);
        objectTypePool.Add(1);
        objectPool.Add(newGroundSpawner.gameObject);

    }

}
