/*
 * Lays background tiles left to right along x, tracking where the next tile goes. InitSpawner
 * seeds a fixed number of tiles from the start coordinate. While play mode is on, Update adds one
 * tile per frame whenever that edge is less than triggerDistance ahead of the spider. Tiles cycle
 * through the four prefabs in order and are parented under parentGameObject.
 */
using UnityEngine;

public class BGTileSpawnerRoutine : MonoBehaviour
{
    private MainGameManager mainGameManager;

    public Transform parentGameObject;

    public Transform PrefabBGTile1;
    public Transform PrefabBGTile2;
    public Transform PrefabBGTile3;
    public Transform PrefabBGTile4;

    public float triggerDistance;
    /// <summary>
    /// X at which the next tile is placed; each spawn advances it by one tile width.
    /// </summary>
    private float mostRightBGTileXCoord;

    public float spawnStartXCoordinate;
    public float spawnYCoordinate;
    public float spawnZCoordinate;

    /**
     * Number of background tile that should be spawned at the start 
     * to have enough background before the player starts moving
     */
    public int spawnedStartBGTileCount;
    /// <summary>
    /// Running count of spawned tiles; its value mod 4 picks the prefab, and InitSpawner does not
    /// reset it, so a second call continues the cycle where it stopped.
    /// </summary>
    private int spawnedBGTileCount;

    void Start()
    {
        mainGameManager = MainGameManager.GetMainGameManager();
        InitSpawner();
    }

    void Update()
    {
        if (mainGameManager.GetGameService().GetPlayMode())
        {
            // Adding the negated spider x gives how far the edge lies ahead of the spider; only
            // one tile is added per frame, so a gap left by fast movement closes over several
            // frames.
            if (mostRightBGTileXCoord + (-mainGameManager.GetSpiderService().GetSpider().GetPosition().x) < triggerDistance)
            {
                SpawnBGTile(mostRightBGTileXCoord);
            }
        }
    }

    public void InitSpawner()
    {
        mostRightBGTileXCoord = spawnStartXCoordinate;

        for (int i=0; i < spawnedStartBGTileCount; i++)
        {
            SpawnBGTile(mostRightBGTileXCoord);
        }
    }

    private void SpawnBGTile(float referenceXPosition)
    {
        Transform newBGTile;

        switch (spawnedBGTileCount % 4)
        {
            case 0:
                newBGTile = Instantiate(PrefabBGTile1, new Vector3(referenceXPosition, spawnYCoordinate, spawnZCoordinate), Quaternion.Euler(new Vector3(0, 0, 0)));
                break;
            case 1:
                newBGTile = Instantiate(PrefabBGTile2, new Vector3(referenceXPosition, spawnYCoordinate, spawnZCoordinate), Quaternion.Euler(new Vector3(0, 0, 0)));
                break;
            case 2:
                newBGTile = Instantiate(PrefabBGTile3, new Vector3(referenceXPosition, spawnYCoordinate, spawnZCoordinate), Quaternion.Euler(new Vector3(0, 0, 0)));
                break;
            case 3:
                newBGTile = Instantiate(PrefabBGTile4, new Vector3(referenceXPosition, spawnYCoordinate, spawnZCoordinate), Quaternion.Euler(new Vector3(0, 0, 0)));
                break;
            default:
                newBGTile = Instantiate(PrefabBGTile1, new Vector3(referenceXPosition, spawnYCoordinate, spawnZCoordinate), Quaternion.Euler(new Vector3(0, 0, 0)));
                break;
        }

        newBGTile.SetParent(parentGameObject);

        // Every prefab advances the edge by tile 1's x scale: from a start of 0 with a scale of
        // 20, three initial tiles land at 0, 20 and 40 and leave the edge at 60.
        mostRightBGTileXCoord = referenceXPosition + PrefabBGTile1.transform.localScale.x;
        spawnedBGTileCount++;
    }
}
