/*
 * A spawner counts down and then repeatedly instantiates prefab at its own position, pausing while
 * a LevelTransition instance exists. Each spawn can get a rotation, the spawner as parent,
 * replacement TimeMove movements, a Suicide timer, an initial Rigidbody velocity and color numbers
 * for its Platform and BackPlane children. Colors cycle through setColors when it has entries, and
 * networked games with none get a generated sequence of 20. Otherwise, unless repeatColors is set,
 * each platform gets a random color different from the previous one.
 */
using UnityEngine;

public class PrefabSpawner : MonoBehaviour {

	public GameObject prefab;
    /// <summary>
    /// Seconds until the first spawn; the same field then serves as the running countdown.
    /// </summary>
    public float initialSpawn = 5;
    public float spawnTime = 5;
    public Vector2 randomRange = new Vector2(0,0);
    public Vector3 customRotation = new Vector3(0,0,0);
    public bool useRandom;
    public bool simpleRotate;
	public bool parentToSpawner;
    public TimeMovement[] timeMoveMovements;
    public float timeMoveEasing;
    public TimeMove timeMoveSyncWithObject;

    /// <summary>
    /// A positive value gives each spawn a Suicide component with this many seconds.
    /// </summary>
    public float suicideTime;

    public bool repeatColors;
    /// <summary>
    /// Entries of -1 are replaced at Start with a random number from 0 to 3.
    /// </summary>
    public int[] setColors;

    public Vector3 cannonSpeed;

    private GameManager gameManager;
    private int lastColor = -1;
    private int setColorCounter = 0;


    void Start()
    {
        gameManager = GameManager.instance;
        if (useRandom)
        {

            // A (0,0) range turns randomness off, and a reversed range is swapped, e.g. (5,2)
            // becomes (2,5).
            if (randomRange.x == 0 && randomRange.y == 0)
            {
                useRandom = false;
            }

            if (randomRange.x > randomRange.y)
            {
                float temp = randomRange.x;
                randomRange.x = randomRange.y;
                randomRange.y = temp;
            }
        }
        for (int i = 0; i < setColors.Length; i++)
        {
            if (setColors[i] == -1)
            {
                setColors[i] = Random.Range(0, 4);
            }
        }

        // With the network running and no colors given, this builds a fixed sequence of 20 with no
        // two neighbours equal, counting the wrap from the last entry back to the first.
        if (NetworkManager.instance != null && setColors.Length == 0)
        {
            setColors = new int[20];
            setColors[0] = Random.Range(0, 4);
            for (int i = 1; i < setColors.Length; i++)
            {
                setColors[i] = Random.Range(0, 4);
                if (setColors[i] == setColors[i - 1])
                {
                    // Example: drawing 2 after 2 yields 3, and drawing 3 after 3 yields 0.
                    setColors[i] = (setColors[i] + 1) % 4;
                }
            }
            // The sequence wraps, so the last color also differs from the first.
            while (setColors[19] == setColors[0] || setColors[19] == setColors[18])
            {
                // At most two of the four values are excluded, so this loop ends within three
                // steps.
                setColors[19] = (setColors[19] + 1) % 4;
            }
        }
    }
    // Update this is called once per frame
	void Update () {

        if (LevelTransition.instance == null)
        {
            // The frame that brings the timer to zero or below returns; the next frame spawns
            // once, and the interval is added onto the negative remainder, e.g. -0.02 + 5 = 4.98.
            if (initialSpawn > 0)
            {
                initialSpawn -= Time.deltaTime;
                return;
            }
            else if (prefab != null)
            {
                GameObject spawned;
                // Any non-zero customRotation takes precedence over simpleRotate.
                if (customRotation != new Vector3(0, 0, 0))
                {
                    spawned = Instantiate(prefab, transform.position, Quaternion.Euler(customRotation));
                }
                else
                {
                    if (simpleRotate)
                    {

                        spawned = Instantiate(prefab, transform.position, Quaternion.Euler(90, 0, 0));
                    }
                    else
                    {
                        spawned = Instantiate(prefab, transform.position, Quaternion.identity);
                    }
                }
                if (parentToSpawner)
                {
                    spawned.transform.parent = this.gameObject.transform;
                }
                // Checks the prefab for a TimeMove, then overrides the spawned copy's TimeMove.
                if (timeMoveMovements != null && timeMoveMovements.Length > 0 && prefab.GetComponent<TimeMove>() != null)
                {
                    OverrideTimeMove(spawned.GetComponent<TimeMove>());
                }

                if (suicideTime > 0)
                {
                    // The component is added only when the prefab lacks one; either way its
                    // seconds are set.
                    if (prefab.GetComponent<Suicide>() == null)
                    {
                        spawned.AddComponent<Suicide>();
                    }
                    spawned.GetComponent<Suicide>().seconds = suicideTime;
                }

                // Every Platform child gets the same number before its Start runs, which is when
                // Platform reads specificColor. The index wraps to 0 after the last entry.
                if(setColors.Length > 0)
                {
                    foreach (Platform plat in spawned.GetComponentsInChildren<Platform>())
                    {
                        plat.specificColor = setColors[setColorCounter];
                    }
                    foreach (BackPlane back in spawned.GetComponentsInChildren<BackPlane>())
                    {
                        back.SetColor(setColors[setColorCounter]);
                    }
                    setColorCounter++;
                    if(setColorCounter >= setColors.Length)
                    {
                        setColorCounter = 0;
                    }
                }
                else if (!repeatColors)
                {
                    // Only used without setColors and with repeatColors off.
                    Platform[] plats = spawned.GetComponentsInChildren<Platform>();
                    if (plats.Length > 0)
                    {
                        CheckPlatformColor(plats);
                    }
                }
                if(cannonSpeed.magnitude > 0 && spawned.GetComponent<Rigidbody>() != null)
                {
                    spawned.GetComponent<Rigidbody>().velocity = cannonSpeed;
                }
            }
            else
            {
                // Without a prefab the spawner component removes itself.
                Destroy(this);
            }
            if (useRandom)
            {
                if (NetworkManager.instance == null)
                {
                    initialSpawn += Random.Range(randomRange.x, randomRange.y);
                }
                else
                {
                    // Networked games use the floored midpoint instead of a random draw, e.g.
                    // (2,5) gives 3.
                    initialSpawn += Mathf.FloorToInt((randomRange.x + randomRange.y) / 2);
                }
            }
            else
            {
                initialSpawn += spawnTime;
            }
        }
	}

    /// <summary>
    /// Replaces the spawned mover's easing and sync target, and fills a new array with the
    /// configured movements.
    /// </summary>
    void OverrideTimeMove(TimeMove prefabMover)
    {
        prefabMover.easeTime = timeMoveEasing;
        prefabMover.movements = new TimeMovement[timeMoveMovements.Length];
        prefabMover.otherTimeMover = timeMoveSyncWithObject;
        for (int i = 0; i < timeMoveMovements.Length; i++)
        {
            prefabMover.movements[i] = timeMoveMovements[i];
        }
    }

    /// <summary>
    /// lastColor persists across spawns, and it advances even for platforms that already have a
    /// specific color, which keep their own value.
    /// </summary>
    void CheckPlatformColor(Platform[] platforms)
    {
        foreach (Platform plat in platforms)
        {
            int nextColor = gameManager.getRandColor(-1);
            while (nextColor == lastColor)
            {
                nextColor = gameManager.getRandColor(-1);
            }
            lastColor = nextColor;
            if (plat.specificColor == -1)
            {
                plat.specificColor = nextColor;
            }
        }
    }
}
