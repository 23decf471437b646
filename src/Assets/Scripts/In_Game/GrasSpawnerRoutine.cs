/*
 * Builds the grass layout once at start and then keeps only grass near the spider active. Grass is
 * recorded through grassListMasterData rather than kept as scene objects here. A hidden reference
 * grass is posed at each candidate position and rotation only to read where its web connection
 * point ends up. Start initialises the data, fills it via InitSpawner, then sorts the lists and
 * records their size, in that order. During play mode Update asks the data to switch grass around
 * the spider's x, at most once per checkRate seconds.
 */
using UnityEngine;

public class GrasSpawnerRoutine : MonoBehaviour
{
    private MainGameManager mainGameManager;

    public GrassListMasterData grassListMasterData;

    public Transform grassPrefab;
    /// <summary>
    /// Inactive copy of the prefab used as a measuring tool; SpawnGrass leaves it at the origin
    /// with zero rotation after each use.
    /// </summary>
    private Transform referenceGrass;

    public float triggerDistance;
    public float spawnWindow;
    public int spawnIteration;

    /**
     * Minimum distance the root containing the web connection point
     * of a randomly spawned grass to the tip of all leafs of all previously spawned grasses
     */
    public float minGrassSpawnRadius;
    /// <summary>
    /// Candidate position of the rightmost accepted grass, not counting the tutorial grass; each
    /// batch starts two radii to its right.
    /// </summary>
    private Vector2 mostRightGrassVector;

    /**
     * Y-coordinate of the ground without moving the terrain
     */
    public float maxHeight;
    public float maxDeptht;

    public float spawnZMinCoordinate;
    public float spawnZMaxCoordinate;

    public float minXGrassRotation;
    public float maxXGrassRotation;
    public float minYGrassRotation;
    public float maxYGrassRotation;
    public float minZGrassRotation;
    public float maxZGrassRotation;

    public int minGrassCount;
    public int maxGrassCount;
    public int maxTryCount;

    /**
     * Backward and forward checking distance to disable and enable grasses
     */
    public float checkWindowForward;
    public float checkWindowBackward;
    public float checkRate; // performance increase with checking it not every frame
    /// <summary>
    /// Earliest time the next visibility check may run; starting at 0, the first play-mode frame
    /// checks at once.
    /// </summary>
    private float checkTime;

    public Vector2 firstGrassCoord = new Vector2(0f, 0f);
    public Vector2 tutorialGrassCoord = new Vector2(0f, 0f);

    void Start()
    {
        mainGameManager = MainGameManager.GetMainGameManager();

        referenceGrass = Instantiate(grassPrefab, Vector3.zero, Quaternion.Euler (Vector3.zero));
        referenceGrass.gameObject.SetActive(false);

        grassListMasterData.Init();

        // Spawn grass subtrees.
        InitSpawner();

        grassListMasterData.SortLists();
        grassListMasterData.SaveInitialListSize();
    }

    void Update()
    {
        if (mainGameManager.GetGameService().GetPlayMode())
        {
            // Prevent evaluating every frame for better performance
            if (Time.time > checkTime)
            {
                grassListMasterData.CheckAndActivate(mainGameManager.GetSpiderService().GetSpider().GetPosition().x, checkWindowForward, checkWindowBackward);
                checkTime = Time.time + checkRate;
            }
        }
    }
    public void InitSpawner()
    {
        // first grass
        Vector3 randomRotation = new Vector3(Random.Range(minXGrassRotation, maxXGrassRotation), Random.Range(minYGrassRotation, maxYGrassRotation), Random.Range(minZGrassRotation, maxZGrassRotation));
        // The reference and the stored grass draw separate z values. The stored web point keeps
        // the same x and y either way, because those do not depend on the z of the grass position.
        referenceGrass.position = new Vector3(firstGrassCoord.x, firstGrassCoord.y, Random.Range(spawnZMinCoordinate, spawnZMaxCoordinate));
        referenceGrass.localRotation = Quaternion.Euler(randomRotation);
        Transform child = referenceGrass.Find("b_grass1");
        child = child.Find("Web Connection Point");
        grassListMasterData.AddGrass(new Vector3(firstGrassCoord.x, firstGrassCoord.y, Random.Range(spawnZMinCoordinate, spawnZMaxCoordinate)), Quaternion.Euler(randomRotation), new Vector2(child.position.x, child.position.y));
        mostRightGrassVector = firstGrassCoord;

        // tutorial grass
        referenceGrass.position = new Vector3(tutorialGrassCoord.x, tutorialGrassCoord.y, Random.Range(spawnZMinCoordinate, spawnZMaxCoordinate));
        // The tutorial grass uses a fixed 180 degree Y turn and does not move
        // mostRightGrassVector, so the random batches start from the first grass.
        referenceGrass.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
        child = referenceGrass.Find("b_grass1");
        child = child.Find("Web Connection Point");
        grassListMasterData.AddGrass(referenceGrass.position, referenceGrass.localRotation, new Vector2(child.position.x, child.position.y));

        // Other random grass subtrees pools will begin here
        for (int i=0; i < spawnIteration; ++i)
        {
            // The argument is read on each iteration, so after any batch that added grass the next
            // one begins further right.
            SpawnGrass(mostRightGrassVector);
        }
    }

    private void SpawnGrass(Vector2 referencePosition)
    {
        // the reference x-coordinate for spawing a new grass pool
        float minSpawnXCoordinate = (referencePosition.x) + (minGrassSpawnRadius * 2);
        bool positionNotSelected = true;
        int count = 0;
        int tryCount = 0;
        while (positionNotSelected)
        {
            // pick vector and rotation
            float xSpawnCoordinate = Random.Range(minSpawnXCoordinate, referencePosition.x + spawnWindow);
            float ySpawnCoordinate = Random.Range(maxDeptht, maxHeight);
            Vector3 randomRotation = new Vector3(Random.Range(minXGrassRotation, maxXGrassRotation), Random.Range(minYGrassRotation, maxYGrassRotation), Random.Range(minZGrassRotation, maxZGrassRotation));
            Vector2 selectedVector = new Vector2(xSpawnCoordinate, ySpawnCoordinate);

            // rotate reference grass; child.position gets the position
            referenceGrass.localRotation = Quaternion.Euler(randomRotation);
            // Its z is whatever the reference currently holds, 0 after the first reset; that does
            // not change the x and y read from the child.
            referenceGrass.position = new Vector3(selectedVector.x, selectedVector.y, referenceGrass.position.z);
            Transform child = referenceGrass.Find("b_grass1");
            child = child.Find("Web Connection Point");
            Vector2 selectedWebCenterVector = new Vector2(child.position.x, child.position.y);

            // Reset rotation and position to origin
            referenceGrass.localRotation = Quaternion.Euler(Vector3.zero);
            // Restoring the origin pose keeps every later candidate measured from the same
            // starting state.
            referenceGrass.position = Vector3.zero;

            // check if the selected position is too close to any other grass (with the leaf tips)
            bool availableSpace = true;
            for (int pool = 0; pool < grassListMasterData.GetListsCount(); ++pool)
            {
                // Only grasses whose tip lies right of the reference x are compared, and every
                // list is visited rather than stopping early.
                if (grassListMasterData.GetGrassTipPosition(pool).x > referencePosition.x)
                {
                    float distance = Vector2.Distance(grassListMasterData.GetGrassTipPosition(pool), selectedWebCenterVector);

                    // For example, with a radius of 0.5 a candidate whose web point is 1 unit or
                    // less from a checked tip is rejected.
                    if (distance <= (minGrassSpawnRadius * 2))
                    {
                        availableSpace = false;
                        break;
                    }
                }
            }

            if (availableSpace)
            {
                grassListMasterData.AddGrass(new Vector3(selectedVector.x, selectedVector.y, Random.Range(spawnZMinCoordinate, spawnZMaxCoordinate)), Quaternion.Euler(randomRotation), selectedWebCenterVector);

                count++;
                if (selectedVector.x > mostRightGrassVector.x)
                {
                    mostRightGrassVector = selectedVector;
                }
            }

            tryCount++;
            // && binds tighter than ||, so this ends at maxGrassCount, at minGrassCount once
            // maxTryCount attempts are made, or after 2001 attempts regardless.
            if (count >= maxGrassCount || count >= minGrassCount && tryCount >= maxTryCount || tryCount > 2000)
            {
                positionNotSelected = false;
            }
        }
    }
}
