/*
 * Scatters flies ahead of the spider in batches and returns flies left far behind to a shared
 * object pool. Positions live in a fixed array of 100 slots where (0,0) marks a free slot.
 * SpawnFly frees slots left of the new batch, draws random points, rejects any too close to an
 * occupied slot and takes a pooled fly for each accepted one. InitSpawner must run before play
 * mode starts, since only it allocates the slot array and places the first fly. Update starts a
 * batch once the rightmost fly is within triggerDistance of the spider.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlySpawnerRoutine : MonoBehaviour
{
    private MainGameManager mainGameManager;
    private DynamicObjectsManager gameObjectPoolManager;

    public Transform flyPrefab;

    public float triggerDistance;
    public float spawnWindow;
    public float minFlySpawnRadius;

    public float maxHeight;
    public float maxDeptht;
    public float heightOffset;

    public float spawnZCoordinate;

    public float minXFlyRotation;
    public float maxXFlyRotation;
    public float minYFlyRotation;
    public float maxYFlyRotation;
    public float minZFlyRotation;
    public float maxZFlyRotation;

    public int minFlyCount;
    public int maxFlyCount;
    public int maxTryCount;

    public Vector2 firstFlyCoord = new Vector2(0.1f, 0);

    private Vector2 mostRightFlyVector;
    private Vector2[] flyVectors;
    private const int max_flyobject = 100;
    /// <summary>
    /// Every fly this spawner took from the pool, in spawn order; Update drops entries as flies are
    /// released or destroyed.
    /// </summary>
    List<GameObject> fliesPool;

    void Start()
    {
        mainGameManager = MainGameManager.GetMainGameManager();

        gameObjectPoolManager = DynamicObjectsManager.GetGameObjectPoolManagerByName(flyPrefab.name);
        fliesPool = new List<GameObject>();
    }

    void Update()
    {
        if (mainGameManager.GetGameService().GetPlayMode())
        {
            // spawn more flies if the spider is about to come to the right end
            if (mostRightFlyVector.x - mainGameManager.GetSpiderService().GetSpider().GetPosition().x < triggerDistance)
            {
                // Each batch is measured from the rightmost fly so far, so batches move steadily
                // along x.
                SpawnFly(mostRightFlyVector);
            }
        }

        // release flies that are far behind the spider
        if (mainGameManager.GetGameService().GetPlayMode())
        {
            // Walks backwards so RemoveAt never shifts an entry that is still to be visited;
            // destroyed objects compare equal to null in Unity and are dropped without release. A
            // fly is released once it is more than two trigger distances left of the spider.
            for (int index = fliesPool.Count - 1; index >= 0; index--)
            {
				if (fliesPool[index] == null)
				{
					fliesPool.RemoveAt(index);
				}
				else if (fliesPool[index].transform.position.x + 2*triggerDistance < mainGameManager.GetSpiderService().GetSpider().GetPosition().x)
				{
					gameObjectPoolManager.ReleaseToPool(fliesPool[index]);
					fliesPool.RemoveAt(index);
				}
            }
        }
    }

    public void InitSpawner()
    {
        // Only the tracking list is cleared; flies listed there are not handed back to the pool by
        // this method.
        fliesPool.Clear();

        flyVectors = new Vector2[max_flyobject];
        for (int i = 0; i < max_flyobject; i++)
        {
            flyVectors[i] = new Vector2(0, 0);
        }
        Transform pos = gameObjectPoolManager.GetFormPool().transform;
        fliesPool.Add(pos.gameObject);
        pos.position = new Vector3(firstFlyCoord.x, firstFlyCoord.y, spawnZCoordinate);
        // With the default (0.1, 0) this slot counts as occupied; a first coordinate of (0,0)
        // would read as a free slot.
        flyVectors[0] = new Vector2(firstFlyCoord.x, firstFlyCoord.y);
        mostRightFlyVector = firstFlyCoord;

        SpawnFly(firstFlyCoord);
    }

    private void SpawnFly(Vector2 referencePosition)
    {
        // Every slot whose x lies left of the reference x plus two radii is freed, the reference
        // fly included, so spacing is only checked against flies at or beyond that line. New x
        // values are drawn from that line up to spawnWindow past the reference.
        float minSpawnXCoordinate = (referencePosition.x) + (minFlySpawnRadius * 2);

        for (int i = 0; i < max_flyobject; i++)
        {
            if (flyVectors[i].x < (minSpawnXCoordinate))
            {
                flyVectors[i] = new Vector2(0, 0);
            }
        }

        bool positionNotSelected = true;

        int count = 0;
        int tryCount = 0;

        while (positionNotSelected)
        {
            // pick vector
            float xSpawnCoordinate = Random.Range(minSpawnXCoordinate, referencePosition.x + spawnWindow);
            // Height is drawn from the band maxDeptht to maxHeight, both shifted by heightOffset.
            float ySpawnCoordinate = Random.Range(maxDeptht + heightOffset, maxHeight + heightOffset);
            Vector3 randomRotation = new Vector3(Random.Range(minXFlyRotation, maxXFlyRotation), Random.Range(minYFlyRotation, maxYFlyRotation), Random.Range(minZFlyRotation, maxZFlyRotation));
            Vector2 selectedVector = new Vector2(xSpawnCoordinate, ySpawnCoordinate);

            bool availableSpace = true;

            // check all other flies to see if the selected vector is too close
            // if it is, flag it
            for (int i = 0; i < max_flyobject; i++)
            {
                if (flyVectors[i].x != 0 || flyVectors[i].y != 0)
                {
                    float distance = Vector2.Distance(flyVectors[i], selectedVector);

                    if (distance <= (minFlySpawnRadius * 2))
                    {
                        availableSpace = false;
                        break;
                    }
                }
            }

            if (availableSpace)
            {
                bool spawned = false;
                //add the selected vector
                for (int i = 0; !spawned && i < max_flyobject; i++)
                {
                    // Takes the first free slot; when all 100 are occupied nothing spawns and the
                    // attempt only counts toward tryCount.
                    if (flyVectors[i].x == 0 && flyVectors[i].y == 0)
                    {
                        flyVectors[i] = selectedVector;
                        spawned = true;
                    }
                }

                if (spawned)
                {
                    Transform pos = gameObjectPoolManager.GetFormPool().transform;
                    fliesPool.Add(pos.gameObject);
                    pos.position = new Vector3(selectedVector.x, selectedVector.y, spawnZCoordinate);
                    pos.rotation = Quaternion.Euler(randomRotation);
                    // The halo sits on the b_body bone under b_base, so the fly prefab must keep
                    // that hierarchy.
                    Transform child = pos.transform.Find("b_base");
                    child = child.Find("b_body");
                    // Turn on glow FX (HACK)
                    var halo = child.GetComponent("Halo") as Behaviour;
                    halo.enabled = true;

                    count++;

                    if (selectedVector.x > mostRightFlyVector.x)
                    {
                        mostRightFlyVector = selectedVector;
                    }
                }
            }

            tryCount++;
            // Stops at the batch maximum, at the batch minimum once maxTryCount attempts are made,
            // or after 2001 attempts regardless. For example maxFlyCount 5, two extra flies and a
            // quantity factor of 2 cap the batch at 14 flies.
            if (count >= (maxFlyCount+mainGameManager.GetSpiderService().GetExtraFlies()) * mainGameManager.GetPlayerDataService().flySpawnQuantity ||
                    (count >= minFlyCount * mainGameManager.GetPlayerDataService().flySpawnQuantity && tryCount >= maxTryCount) ||
                    (tryCount > 2000))
            {
                positionNotSelected = false;
            }
        }
    }

    public List<GameObject> GetFliesPool()
    {
        // Returns the live list, so a caller's changes affect which flies Update tracks and
        // releases.
        return fliesPool;
    }
}
