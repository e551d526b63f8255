/*
 * Runs a challenge-select grid. The grid is 12×12 in adventure mode, split into four quadrants
 * with an extra satura tile, or 6×6 when isSpace is set. Start builds the grid from the scene's
 * Challenge objects, loads saved progress and places the cursor. On the first Update it looks for
 * a leftover challenge manager: if one exists, CheckManager records the time and starts the
 * CompleteChallenge coroutine, which awards medals and may chain poster, satura or plunto unlock
 * animations. Player input is read only while managerDone is true. The unlock coroutines clear
 * that flag and set it again when they finish. Static unlock flags survive scene reloads, and
 * SaveProgress writes the grid back to SaveManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Coordinates are (x, y) indices into challengeGrid. Any negative x stands for the satura
/// challenge, which lives on the satura object rather than in the grid. In adventure mode, x or y
/// of 6 or more selects the right or upper half of the quadrant layout.
/// </summary>
public class ChallengeMenu : MonoBehaviour
{
    // Constants
    public float cursorSpeed = 8.0f;
    /// <summary>
    /// Distance per second handed to Vector3.MoveTowards for every camera pan, in UpdateCursor and
    /// UnlockSatura.
    /// </summary>
    public float cameraSpeed = 16.0f;
    /// <summary>
    /// Seconds the cursor jitters after a refused move; movement input stays locked for that time.
    /// </summary>
    public float shudderTime = 0.2f;
    /// <summary>
    /// Seconds movement input stays locked after a move or shudder ends. SetMusic also passes it
    /// when switching between two menu tracks.
    /// </summary>
    public float moveCooldown = 0.2f;
    /// <summary>
    /// Seconds waited before the first medal and after each medal in CompleteChallenge, and before
    /// a space fragment flies home.
    /// </summary>
    public float newMedalDelay = 1.0f;
    /// <summary>
    /// Side length of the square grid. Start must set it before InitGrid, because InitGrid sizes
    /// challengeGrid from it and every save-array index uses it.
    /// </summary>
    private int gridSize = 12;

    /// <summary>
    /// Index of the player whose input drives the menu. Start clamps it and moves it to the first
    /// ready player; confirming the back prompt resets it to 0.
    /// </summary>
    public static int mainPlayer = 0;

    // Big Objects
    public GameObject forest, tropical, prison, spooky, satura;

    /// <summary>
    /// Adventure uses four quadrant posters, indexed like the world number; space uses only index
    /// 0. An unlocked poster sits 2 units nearer the camera.
    /// </summary>
    public SpriteRenderer[] poster;

    public bool isSpace;
    /// <summary>
    /// Total medals for the current mode: loaded in LoadProgress, increased one at a time in
    /// CompleteChallenge, stored by SaveProgress.
    /// </summary>
    public int medals;

    public ChallengeDisplay display;

    // The challenge manager
    public GameObject challengeManager;
    public GameObject transition;
    /// <summary>
    /// Prefab for the back prompt. While its instance (goBack) exists, grid input is replaced by
    /// confirm and cancel.
    /// </summary>
    public GameObject pauseBack;

    // Plunto Stuff
    public GameObject pluntoPortal;
    /// <summary>
    /// Faded in and out by UnlockPlunto. Its children are destroyed partway through.
    /// </summary>
    public GameObject pluntoAnimation;
    /// <summary>
    /// Destroyed by InitGrid when no save arrays were loaded and the centre tile (5,5) is complete.
    /// </summary>
    public GameObject tinyPlunto;

    // Unlockables
    private static bool firstVisit = true;
    /// <summary>
    /// These statics persist across scene loads. LoadProgress overwrites them from the save file,
    /// and ClearStatics resets them.
    /// </summary>
    private static bool[] posterUnlocked = new bool[4]{false, false, false, false};
    private static bool spacePosterUnlocked = false;
    private static bool saturaUnlocked = false;
    private static bool pluntoUnlocked = false;

    // Misc Options
    public bool clearSave;
    /// <summary>
    /// Indexed [x, y]. InitGrid fills it, and each cell must hold exactly one Challenge.
    /// </summary>
    private Challenge[,] challengeGrid;
    private Camera gridCamera;
    private Transform cursor;
    private Animator cursorAnimator;
    /// <summary>
    /// The cursor rests this far below its tile, 0.5 in adventure and 1.5 in space, and one unit
    /// nearer the camera.
    /// </summary>
    private Vector2 cursorOffset;
    /// <summary>
    /// (-1, -1) means the satura tile is selected.
    /// </summary>
    private Vector2 cursorCoord = Vector2.zero;
    /// <summary>
    /// Start point of the current cursor tween, captured by MoveCursor before cursorCoord changes.
    /// </summary>
    private Vector2 lastCoord = Vector2.zero;
    private bool cursorMoving;
    private bool cameraMoving;
    /// <summary>
    /// Tween progress from 0 to 1 in UpdateCursor, reset to 0 when a move starts and when it ends.
    /// </summary>
    private float moveTimer;
    private float shudderTimer;
    /// <summary>
    /// Counts down only when no tween, shudder or camera pan is active, so input waits for all
    /// three to finish plus moveCooldown.
    /// </summary>
    private float cooldownTimer;
    /// <summary>
    /// Local position the grid camera travels toward while cameraMoving is true.
    /// </summary>
    private Vector3 cameraTarget = Vector3.zero;
    /// <summary>
    /// Direction of the refused move; the shudder jitters along this axis.
    /// </summary>
    private Vector2 shudderDir = Vector2.zero;
    /// <summary>
    /// Set once a launch succeeds. It stops all Update logic and blocks further launches.
    /// </summary>
    private bool goingToChallenge;
    /// <summary>
    /// Makes the leftover-manager search run on the first Update only.
    /// </summary>
    private bool managerFound;
    /// <summary>
    /// Master input gate. It is false while the intro, the medal coroutine or an unlock animation
    /// is still running.
    /// </summary>
    private bool managerDone;
    /// <summary>
    /// Set when a new record time is stored. Update saves on the first frame input is allowed
    /// again, and the cursor reappears on the following frame.
    /// </summary>
    private bool saveWhenReady;
    /// <summary>
    /// Live instance of the pauseBack prompt, or null when no prompt is open.
    /// </summary>
    private GameObject goBack;
    /// <summary>
    /// Row the cursor left the grid from when entering satura, reused when it leaves satura.
    /// CheckManager sets it to 5 after a satura run.
    /// </summary>
    private int lastY;
    /// <summary>
    /// Resting positions of the six space fragments. It is filled in LoadProgress or InitGrid and
    /// read by the fragment animations.
    /// </summary>
    private Vector3[] fragmentStart;

    void Start()
    {
        // Must run before InitGrid, which allocates challengeGrid from gridSize.
        if (isSpace)
        {
            gridSize = 6;
        }
        // Set Main Player
        mainPlayer = Mathf.Clamp(mainPlayer, 0, 8);
        CostumesManager tempCostumes = GameManager.instance.GetComponent<CostumesManager>();
        // Advances to the first ready player. If it reaches 8 it falls back to 0 without checking
        // that player. Example: start at 6 with players 6 and 7 not ready gives 7, then 8, then 0.
        while (!tempCostumes.GetReadyPlayers(mainPlayer))
        {
            mainPlayer++;
            if (mainPlayer >= 8)
            {
                mainPlayer = 0;
                break;
            }
        }
        // Save management
        if (clearSave)
        {
            SaveManager.ClearData();
        }

        // The camera is found by object name. cameraTarget starts at the camera's current spot, so
        // UpdateCursor does not move it until a target is set.
        gridCamera = GameObject.Find("_GridCamera").GetComponent<Camera>();
        cameraTarget = gridCamera.transform.localPosition;
        // InitGrid must come first: InitCursor, SetMusic and UpdateDisplays all read tiles through
        // GetChallenge.
        InitGrid();
        InitCursor();
        SetMusic(cursorCoord);
        UpdateDisplays(false);
        if (firstVisit)
        {
            // Rebuilds the medal statistics from the loaded grid so they match the save.
            VerifyStats();
        }
    }

    void Update()
    {
        // After a challenge launch nothing here runs again in this scene.
        if (!goingToChallenge)
        {
            if (!managerFound)
            {
                // A clone of the manager prefab still present means this menu was entered by
                // returning from a challenge.
                GameObject challengeManagerObject = GameObject.Find("_ChallengeManager(Clone)");
                if (challengeManagerObject != null)
                {
                    ChallengeManager tempManager = challengeManagerObject.GetComponent<ChallengeManager>();
                    if (tempManager != null)
                    {
                        // The cursor stays hidden until the result and any unlock animations
                        // finish.
                        cursorAnimator.SetBool("show", false);
                        Debug.Log("Check Challenege Manager");
                        CheckManager(tempManager);
                    }
                }
                else
                {
                    // With no result to process, the first adventure visit plays the intro, which
                    // sets managerDone itself. Otherwise input is enabled at once.
                    if (!isSpace && SaveManager.saveFile.adventureFirstTime)
                    {
                        StartCoroutine(FirstVisit());
                    }
                    else
                    {
                        if (isSpace && !SaveManager.saveFile.spaceFirstTime)
                        {
                            SaveManager.saveFile.spaceFirstTime = true;
                        }
                        managerDone = true;
                    }
                }
                // Set after either branch so the search never repeats.
                managerFound = true;
            }
            else
            {
                if (managerDone)
                {
                    // No input is read while a level transition object exists.
                    if (LevelTransition.instance == null)
                    {
                        if (goBack == null)
                        {
                            // Shows the cursor again after a result, but not on a frame where a
                            // save is still pending.
                            if (!cursorAnimator.GetBool("show") && !saveWhenReady)
                            {
                                cursorAnimator.SetBool("show", true);
                                SoundManager.Play("GUI/Wobble");
                            }
                            // Reached only when managerDone is true, so the save includes medals
                            // and unlocks from every finished coroutine.
                            if (saveWhenReady)
                            {
                                SaveProgress();
                                saveWhenReady = false;
                            }
                            // One direction per frame, checked in the order up, down, right, left,
                            // with a 0.5 stick threshold. Moves wait for any tween, pan, shudder
                            // or cooldown to end.
                            if (!cursorMoving && !cameraMoving && shudderTimer <= 0 && cooldownTimer <= 0)
                            {
                                if (InputParser.GetVertical(mainPlayer) > 0.5f)
                                {
                                    // The scroll sound plays only when MoveCursor accepted the
                                    // move; refused moves play their own sound inside it.
                                    if (MoveCursor(Vector2.up))
                                    {
                                        SoundManager.PlayMenuScroll(3);
                                    }
                                }
                                else if (InputParser.GetVertical(mainPlayer) < -0.5f)
                                {
                                    if (MoveCursor(-Vector2.up))
                                    {
                                        SoundManager.PlayMenuScroll(0);
                                    }
                                }
                                else if (InputParser.GetHorizontal(mainPlayer) > 0.5f)
                                {
                                    if (MoveCursor(Vector2.right))
                                    {
                                        SoundManager.PlayMenuScroll(1);
                                    }
                                }
                                else if (InputParser.GetHorizontal(mainPlayer) < -0.5f)
                                {
                                    if (MoveCursor(-Vector2.right))
                                    {
                                        SoundManager.PlayMenuScroll(2);
                                    }
                                }
                                if (InputParser.GetMenuNextDown(mainPlayer) || Input.GetKeyDown(KeyCode.Return))
                                {
                                    GoToChallenge(cursorCoord);
                                    SoundManager.Play("GUI/Hah");
                                }
                            }
                            // Back is read outside the movement gate, so the prompt can open
                            // mid-tween. It spawns 10 units in front of the main camera.
                            if (InputParser.GetMenuBackDown(mainPlayer) || Input.GetKeyDown(KeyCode.Escape))
                            {
                                goBack = Instantiate(pauseBack, Camera.main.transform.position + Vector3.forward * 10.0f, Quaternion.identity);
                            }
                            // Runs only while no prompt or transition is up, so tweens, shudders,
                            // pans and cooldowns freeze while the prompt is open.
                            UpdateCursor();
                        }
                        else
                        {
                            if (LevelTransition.instance == null)
                            {
                                // Cancel closes the prompt and returns to grid navigation on the
                                // next frame.
                                if (InputParser.GetMenuBackDown(mainPlayer) || Input.GetKeyDown(KeyCode.Escape))
                                {
                                    Destroy(goBack);
                                }
                                // Confirming leaves for character select, with a priority save and
                                // the controlling player reset to 0.
                                if (InputParser.GetMenuNextDown(mainPlayer) || Input.GetKeyDown(KeyCode.Return))
                                {
                                    SaveManager.prioritySave = true;
                                    GameManager.instance.GoingBackInMenus();
                                    mainPlayer = 0;
                                    GameManager.instance.CreateTransition(-7, -1, "MenuCharacterSelect", false);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The manager receives the coordinate, the tile's target scene and challenge, and the mode.
    /// Only when Initialize reports success is the menu locked, the music chosen and the transition
    /// requested.
    /// </summary>
    public void GoToChallenge(Vector2 tarCoord)
    {
        if (!goingToChallenge)
        {
            ChallengeManager challengeManager = Instantiate(this.challengeManager).GetComponent<ChallengeManager>();
            Challenge temp = GetChallenge(tarCoord);
            bool succeeded = challengeManager.Initialize(tarCoord, temp.targetScene, temp.targetChallenge, isSpace);
            if (succeeded)
            {
                goingToChallenge = true;
                // The world number uses one bit for the right half and two for the upper half.
                // Examples: (7,2) gives 1, (3,8) gives 2, (9,9) gives 3. On the 6×6 space grid it
                // is always 0.
                int tempWorld = 0;
                if (tarCoord.x > 5)
                {
                    tempWorld++;
                }
                if (tarCoord.y > 5)
                {
                    tempWorld += 2;
                }
                // The !isSpace guard sends space tiles, whose world is always 0, past the
                // adventure branches into the space music choices below.
                if (!isSpace && tempWorld == 0)
                {
                    // In every adventure world, difficulty 3 plays SaturaTheme, 2 plays the
                    // world's Party track and anything else its Groove track.
                    if (temp.difficulty == 3)
                    {
                        GameManager.instance.currentMusic = "SaturaTheme";
                    }
                    else if (temp.difficulty == 2)
                    {
                        GameManager.instance.currentMusic = "ForestParty";
                    }
                    else
                    {
                        GameManager.instance.currentMusic = "ForestGroove";
                    }
                }
                else if (tempWorld == 1)
                {
                    if (temp.difficulty == 3)
                    {
                        GameManager.instance.currentMusic = "SaturaTheme";
                    }
                    else if (temp.difficulty == 2)
                    {
                        GameManager.instance.currentMusic = "IslandParty";
                    }
                    else
                    {
                        GameManager.instance.currentMusic = "IslandGroove";
                    }
                }
                else if (tempWorld == 2)
                {
                    if (temp.difficulty == 3)
                    {
                        GameManager.instance.currentMusic = "SaturaTheme";
                    }
                    else if (temp.difficulty == 2)
                    {
                        GameManager.instance.currentMusic = "PrisonParty";
                    }
                    else
                    {
                        GameManager.instance.currentMusic = "PrisonGroove";
                    }
                }
                else if (tempWorld == 3)
                {
                    if (temp.difficulty == 3)
                    {
                        GameManager.instance.currentMusic = "SaturaTheme";
                    }
                    else if (temp.difficulty == 2)
                    {
                        GameManager.instance.currentMusic = "NightmareParty";
                    }
                    else
                    {
                        GameManager.instance.currentMusic = "NightmareGroove";
                    }
                }
                else if (temp.difficulty == 3 || tarCoord == new Vector2(0, 0) || tarCoord == new Vector2(2, 2) || tarCoord == new Vector2(2, 4) || tarCoord == new Vector2(4, 2) || tarCoord == new Vector2(5, 0) || tarCoord == new Vector2(0, 5))
                {
                    Debug.Log("Gosh!");
                    GameManager.instance.currentMusic = "SpaceBoss";
                }
                else if (temp.difficulty == 2)
                {
                    GameManager.instance.currentMusic = "SpacePartyIntro";
                }
                else
                {
                    GameManager.instance.currentMusic = "SpaceGrooveIntro";
                }
                // The music must be set before the transition starts; the scene name passed here
                // is empty.
                GameManager.instance.CreateTransition(-7, -1, "", false);
            }
        }
    }

    /// <summary>
    /// Started by CheckManager with the target rating (0 to 2); a completeRating of -1 means no
    /// medal yet. Each loop pass raises the rating by one and awards one medal. Example: rating -1
    /// and setValue 2 give three passes, ratings 0, 1 and 2, and medals += 3.
    /// </summary>
    public IEnumerator CompleteChallenge(Vector2 tarCoord, int setValue = 0)
    {
        // Yields once before reading the rating, so the coroutine's work starts after CheckManager
        // has returned.
        yield return new WaitForSeconds(0.0f);
        int startRating = GetChallenge(tarCoord).completeRating;
        // The opening pause happens only when at least one medal will be given.
        if (setValue > startRating)
        {
            yield return new WaitForSeconds(newMedalDelay);
        }
        while (setValue > GetChallenge(tarCoord).completeRating)
        {
            medals++;
            GetChallenge(tarCoord).NewMedal();
            GetChallenge(tarCoord).SetComplete(GetChallenge(tarCoord).completeRating + 1);
            if (!isSpace)
            {
                StatTracker.ModStat("numMedals", 1);
            }
            else
            {
                StatTracker.ModStat("numSpaceMedals", 1);
            }
            // A rating of 0 after the increment means this was the first clear. It counts a first
            // medal for the tile's quadrant and unlocks the four orthogonal neighbours. The satura
            // tile (negative x) has no neighbours.
            if (GetChallenge(tarCoord).completeRating == 0 && tarCoord.x >= 0)
            {
                if (!isSpace)
                {
                    if (tarCoord.x < gridSize / 2 && tarCoord.y < gridSize / 2)
                    {
                        StatTracker.ModStat("numForest1Medal", 1);
                    }
                    if (tarCoord.x >= gridSize / 2 && tarCoord.y < gridSize / 2)
                    {
                        StatTracker.ModStat("numIsland1Medal", 1);
                    }
                    if (tarCoord.x < gridSize / 2 && tarCoord.y >= gridSize / 2)
                    {
                        StatTracker.ModStat("numPrison1Medal", 1);
                    }
                    if (tarCoord.x >= gridSize / 2 && tarCoord.y >= gridSize / 2)
                    {
                        StatTracker.ModStat("numNightmare1Medal", 1);
                    }
                }
                else
                {
                    StatTracker.ModStat("numSpace1Medal", 1);
                    Debug.Log(StatTracker.GetStat("numSpace1Medal"));
                }
                // Each bounds check comes before GetChallenge, which would index outside
                // challengeGrid. Example: (11,3) unlocks (10,3), (11,4) and (11,2) but nothing to
                // its right.
                if (tarCoord.x < gridSize - 1 && !GetChallenge(tarCoord + Vector2.right).unlocked)
                {
                    UnlockChallenge(tarCoord + Vector2.right, true);
                }
                if (tarCoord.x > 0 && !GetChallenge(tarCoord - Vector2.right).unlocked)
                {
                    UnlockChallenge(tarCoord - Vector2.right, true);
                }
                if (tarCoord.y < gridSize - 1 && !GetChallenge(tarCoord + Vector2.up).unlocked)
                {
                    UnlockChallenge(tarCoord + Vector2.up, true);
                }
                if (tarCoord.y > 0 && !GetChallenge(tarCoord - Vector2.up).unlocked)
                {
                    UnlockChallenge(tarCoord - Vector2.up, true);
                }
            }
            else if (GetChallenge(tarCoord).completeRating == 2 && tarCoord.x >= 0)
            {
                if (!isSpace)
                {
                    if (tarCoord.x < gridSize / 2 && tarCoord.y < gridSize / 2)
                    {
                        StatTracker.ModStat("numForest3Medals", 1);
                    }
                    if (tarCoord.x >= gridSize / 2 && tarCoord.y < gridSize / 2)
                    {
                        StatTracker.ModStat("numIsland3Medals", 1);
                    }
                    if (tarCoord.x < gridSize / 2 && tarCoord.y >= gridSize / 2)
                    {
                        StatTracker.ModStat("numPrison3Medals", 1);
                    }
                    if (tarCoord.x >= gridSize / 2 && tarCoord.y >= gridSize / 2)
                    {
                        StatTracker.ModStat("numNightmare3Medals", 1);
                    }
                }
                else
                {
                    StatTracker.ModStat("numSpace3Medals", 1);
                    Debug.Log(StatTracker.GetStat("numSpace3Medals"));
                }
            }
            // Any medal on satura marks it beaten.
            if (tarCoord.x < 0)
            {
                StatTracker.SetStat("saturaBeaten", 1);
            }
            UpdateDisplays(true);
            yield return new WaitForSeconds(newMedalDelay);
        }
        // Only the first clear of a space tile carrying a fragment plays this animation.
        if (isSpace && startRating == -1)
        {
            if (GetChallenge(tarCoord).fragmentNum != -1)
            {
                SoundManager.Play("GUI/PosterGet");
                yield return new WaitForSeconds(newMedalDelay);
                int fragmentNum = GetChallenge(tarCoord).fragmentNum;
                GameObject tempFragment = display.fragments[fragmentNum];
                // Centre of tile (x, y) on the 6-wide display grid: (2x − 5) steps of 10/12 times
                // the grid scale. Example: x = 2 gives −1 × 0.833 × scale.x. The vertical axis
                // uses the grid's z scale.
                Vector3 gridPos = display.grid.position + new Vector3((10.0f / 12.0f) * display.grid.localScale.x * (tarCoord.x * 2 - 5), (10.0f / 12.0f) * display.grid.localScale.z * (tarCoord.y * 2 - 5), -1.0f);
                float lerpCount = 0.0f;
                tempFragment.transform.localScale = Vector3.one;
                tempFragment.transform.position = gridPos;
                while (lerpCount <= 1.0f)
                {
                    // t²(3 − 2t) is a smoothstep ease. lerpCount grows at twice deltaTime, so the
                    // flight takes about half a second.
                    tempFragment.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.75f, lerpCount * lerpCount * (3.0f - 2.0f * lerpCount));
                    tempFragment.transform.position = Vector3.Lerp(gridPos, fragmentStart[fragmentNum], lerpCount * lerpCount * (3.0f - 2.0f * lerpCount));
                    lerpCount += Time.deltaTime * 2.0f;
                    yield return new WaitForEndOfFrame();
                }
                // Snaps to the exact end state, since the loop's last step stops short of t = 1.
                tempFragment.transform.localScale = Vector3.one * 0.75f;
                tempFragment.transform.position = fragmentStart[fragmentNum];
            }
        }
        // Set here and possibly cleared again below within the same frame, since coroutine code
        // between yields runs without Update in between. Input is therefore never enabled before
        // an unlock starts.
        managerDone = true;
        UpdateDisplays(false);
        if (!isSpace && tarCoord.x >= 0)
        {
            // Same quadrant numbering as the poster array: 0 forest, 1 island, 2 prison, 3
            // nightmare.
            int tempPost = 0;
            if (tarCoord.x > 5)
            {
                tempPost++;
            }
            if (tarCoord.y > 5)
            {
                tempPost += 2;
            }
            // A newly filled quadrant's poster takes priority. UnlockPoster checks satura again
            // afterwards, so both can play in turn.
            if (!posterUnlocked[tempPost] && CheckComplete(tempPost))
            {
                managerDone = false;
                StartCoroutine(UnlockPoster(tempPost));
            }
            else if (!saturaUnlocked && GetChallenge(new Vector2(5, 5)).complete && GetChallenge(new Vector2(11, 0)).complete && GetChallenge(new Vector2(0, 11)).complete && GetChallenge(new Vector2(11, 11)).complete)
            {
                managerDone = false;
                StartCoroutine(UnlockSatura());
            }
        }
        else if (isSpace)
        {
            // In space, CheckComplete(0) tests only the centre tile (5,5).
            if (!spacePosterUnlocked && CheckComplete(0))
            {
                managerDone = false;
                StartCoroutine(UnlockPoster(0));
            }
            else if (!pluntoUnlocked && GetChallenge(new Vector2(0, 0)).complete && GetChallenge(new Vector2(2, 2)).complete && GetChallenge(new Vector2(2, 4)).complete && GetChallenge(new Vector2(4, 2)).complete && GetChallenge(new Vector2(5, 0)).complete && GetChallenge(new Vector2(0, 5)).complete)
            {
                managerDone = false;
                StartCoroutine(UnlockPlunto());
            }
        }
    }

    /// <summary>
    /// Refreshes the display because the selected tile's info panel may depend on the changed tile.
    /// </summary>
    public void UnlockChallenge(Vector2 tarCoord, bool setValue = true)
    {
        GetChallenge(tarCoord).SetUnlocked(setValue);
        UpdateDisplays();
    }

    /// <summary>
    /// Resets every static unlock flag. Setting firstVisit to true makes the next Start run
    /// VerifyStats again.
    /// </summary>
    public static void ClearStatics()
    {
        saturaUnlocked = false;
        pluntoUnlocked = false;
        firstVisit = true;
        posterUnlocked = new bool[4] { false, false, false, false };
        spacePosterUnlocked = false;
    }

    /// <summary>
    /// First adventure intro. Posters are pulled 10 units toward the camera, and the camera starts
    /// centred and zoomed out to size 12. The first-time flag is cleared and a save requested
    /// before any waiting. After 2 seconds the posters fade over about a second, then after a
    /// half-second pause the camera slides 3 units down and zooms to 6.5 over about a second.
    /// </summary>
    private IEnumerator FirstVisit()
    {
        poster[0].transform.position -= Vector3.forward * 10.0f;
        poster[1].transform.position -= Vector3.forward * 10.0f;
        poster[2].transform.position -= Vector3.forward * 10.0f;
        poster[3].transform.position -= Vector3.forward * 10.0f;
        gridCamera.transform.localPosition = -Vector3.forward * 10.0f;
        gridCamera.orthographicSize = 12.0f;
        SaveManager.saveFile.adventureFirstTime = false;
        SaveManager.saveWhenAble = true;
        yield return new WaitForSeconds(2.0f);
        float i = 1.0f;
        while (i > 0.0f)
        {
            poster[0].color = new Color(1, 1, 1, i);
            poster[1].color = new Color(1, 1, 1, i);
            poster[2].color = new Color(1, 1, 1, i);
            poster[3].color = new Color(1, 1, 1, i);
            i -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(0.5f);
        i = 0.0f;
        while (i <= 1.0f)
        {
            gridCamera.transform.localPosition = Vector3.Lerp(-Vector3.forward * 10.0f, -Vector3.forward * 10.0f - Vector3.up * 3.0f, i);
            gridCamera.orthographicSize = Mathf.Lerp(12.0f, 6.5f, i);
            i += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        // Only now is input enabled, because Update saw managerDone false while this ran.
        managerDone = true;
    }

    /// <summary>
    /// Announces a poster unlock. A copy of the poster, 10 units nearer the camera at scale 1,
    /// fades in over about a second. Meanwhile the real poster moves 2 units forward, the same
    /// offset InitGrid applies to unlocked posters on load. The copy holds for 2 seconds, fades out
    /// and is destroyed.
    /// </summary>
    private IEnumerator UnlockPoster(int tarPost)
    {
        float i = 0.0f;
        GameObject tempPosterObject = Instantiate(poster[tarPost].gameObject, poster[tarPost].transform.position - Vector3.forward * 10.0f, Quaternion.identity);
        tempPosterObject.transform.localScale = Vector3.one;
        SpriteRenderer tempPoster = tempPosterObject.GetComponent<SpriteRenderer>();
        tempPoster.color = new Color(1, 1, 1, 0);
        while (i < 1.0f)
        {
            tempPoster.color = new Color(1, 1, 1, i);
            i += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        poster[tarPost].transform.position -= Vector3.forward * 2.0f;
        yield return new WaitForSeconds(2.0f);
        // i starts from where the fade-in loop left it, at or slightly above 1.
        while (i > 0.0f)
        {
            tempPoster.color = new Color(1, 1, 1, i);
            i -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        Destroy(tempPosterObject);
        // Adventure records the unlock by quadrant index; space has a single poster flag.
        if (!isSpace)
        {
            posterUnlocked[tarPost] = true;
            if (tarPost == 0)
            {
                SaveManager.saveFile.posterUnlocked0 = true;
            }
            else if (tarPost == 1)
            {
                SaveManager.saveFile.posterUnlocked1 = true;
            }
            else if (tarPost == 2)
            {
                SaveManager.saveFile.posterUnlocked2 = true;
            }
            else if (tarPost == 3)
            {
                SaveManager.saveFile.posterUnlocked3 = true;
            }
        }
        else
        {
            spacePosterUnlocked = true;
            SaveManager.saveFile.spacePosterUnlocked = true;
        }
        SaveManager.saveWhenAble = true;
        SaveManager.prioritySave = true;
        managerDone = true;
        // After a poster, Satura is checked again so both unlocks can chain.
        if (!isSpace && !saturaUnlocked && GetChallenge(new Vector2(5, 5)).complete && GetChallenge(new Vector2(11, 0)).complete && GetChallenge(new Vector2(0, 11)).complete && GetChallenge(new Vector2(11, 11)).complete)
        {
            managerDone = false;
            StartCoroutine(UnlockSatura());
        }
    }

    /// <summary>
    /// Satura reveal. The camera first moves to the centre for one second at cameraSpeed. The shake
    /// then grows over two seconds to an amplitude of 0.1.
    /// </summary>
    private IEnumerator UnlockSatura()
    {
        yield return new WaitForSeconds(1.0f);
        cameraTarget = Vector3.zero - Vector3.forward * 10.0f;
        cameraMoving = true;
        float i = 1.0f;
        while (i > 0)
        {
            gridCamera.transform.localPosition = Vector3.MoveTowards(gridCamera.transform.localPosition, cameraTarget, cameraSpeed * Time.deltaTime);
            cameraMoving = gridCamera.transform.localPosition != cameraTarget;
            i -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        i = 2.0f;
        while (i > 0.0f)
        {
            gridCamera.transform.localPosition = Vector3.zero - Vector3.forward * 10.0f + Vector3.up * Random.Range(-(2.0f - i) / 20.0f, (2.0f - i) / 20.0f) + Vector3.right * Random.Range(-(2.0f - i) / 20.0f, (2.0f - i) / 20.0f);
            i -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        i = 2.0f;
        // For two seconds the quadrants slide outward toward 0.5 units each while satura stretches
        // from zero to full width. This matches the layout InitGrid restores on load.
        while (i > 0.0f)
        {
            gridCamera.transform.localPosition = Vector3.zero - Vector3.forward * 10.0f + Vector3.up * Random.Range(-0.1f, 0.1f) + Vector3.right * Random.Range(-0.1f, 0.1f);
            forest.transform.localPosition = new Vector3(-3, -3) - Vector3.right * (2.0f - i) / 4.0f;
            tropical.transform.localPosition = new Vector3(3, -3) + Vector3.right * (2.0f - i) / 4.0f;
            prison.transform.localPosition = new Vector3(-3, 3) - Vector3.right * (2.0f - i) / 4.0f;
            spooky.transform.localPosition = new Vector3(3, 3) + Vector3.right * (2.0f - i) / 4.0f;
            satura.transform.localScale = new Vector3((2.0f - i) / 2.0f, 1, 1);
            // The cursor is re-placed every frame because its tile moves with its quadrant.
            cursor.position = GetChallenge(cursorCoord).transform.position - (Vector3)cursorOffset - Vector3.forward;
            i -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        i = 2.0f;
        // The shake then decays from 0.1 to zero over two seconds.
        while (i > 0.0f)
        {
            gridCamera.transform.localPosition = Vector3.zero - Vector3.forward * 10.0f + Vector3.up * Random.Range(-i / 20.0f, i / 20.0f) + Vector3.right * Random.Range(-i / 20.0f, i / 20.0f);
            i -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(1.0f);
        // Aims the camera at the half that holds the cursor. The pan itself runs in UpdateCursor
        // once input resumes. Mathf.Sign returns 1 for zero, so a cursor at y = 0 sends the camera
        // up.
        cameraTarget = Vector3.up * Mathf.Sign(cursor.localPosition.y) * 3.0f - Vector3.forward * 10.0f;
        cameraMoving = true;
        saturaUnlocked = true;
        SaveManager.saveFile.saturaUnlocked = true;
        SaveManager.saveWhenAble = true;
        SaveManager.prioritySave = true;
        managerDone = true;
    }

    /// <summary>
    /// Plunto reveal in space. After 4 seconds all six fragments spend 4 seconds easing toward one
    /// fixed point. As they go they shrink from 0.75 to 0.25 and spin at 20 degrees per second.
    /// </summary>
    private IEnumerator UnlockPlunto()
    {
        Vector3 fragTar = new Vector3(18.9f, 9.1f, -0.1f);
        pluntoAnimation.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0);
        pluntoAnimation.SetActive(true);
        SoundManager.Play("GUI/PosterFinal");
        yield return new WaitForSeconds(4.0f);
        float t = 4.0f;
        while (t > 0.0f)
        {
            t -= Time.deltaTime;
            for (int i = 0; i < 6; i++)
            {
                display.fragments[i].transform.position = Vector3.Lerp(fragmentStart[i], fragTar, ((4.0f - t) / 4.0f) * ((4.0f - t) / 4.0f) * (3.0f - 2.0f * ((4.0f - t) / 4.0f)));
                display.fragments[i].transform.localScale = Vector3.Lerp(Vector3.one * 0.75f, Vector3.one * 0.25f, ((4.0f - t) / 4.0f) * ((4.0f - t) / 4.0f) * (3.0f - 2.0f * ((4.0f - t) / 4.0f)));
                display.fragments[i].transform.Rotate(Vector3.forward, 20.0f * Time.deltaTime);
            }
            // Alpha stays 0 while more than 2 seconds remain, then rises to 1 over the last 2
            // seconds.
            pluntoAnimation.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 1.0f - Mathf.Min(1.0f, t/2.0f));
            yield return new WaitForEndOfFrame();
        }
        pluntoAnimation.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 1);
        // Fragments return to their resting slots, size and rotation after the effect.
        for (int i = 0; i < 6; i++)
        {
            display.fragments[i].transform.localScale = Vector3.one * 0.75f;
            display.fragments[i].transform.position = fragmentStart[i];
            display.fragments[i].transform.rotation = Quaternion.identity;
        }
        foreach (Transform child in pluntoAnimation.transform)
        {
            Destroy(child.gameObject);
        }
        satura.transform.localScale = Vector3.one;
        satura.transform.rotation = Quaternion.identity;
        Destroy(pluntoPortal);
        yield return new WaitForSeconds(0.25f);
        // After a quarter-second pause the animation fades out over one second.
        t = 1.0f;
        while (t > 0.0f)
        {
            t -= Time.deltaTime;
            pluntoAnimation.GetComponent<Renderer>().material.color = new Color(1, 1, 1, t);
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(1.0f);
        pluntoUnlocked = true;
        SaveManager.saveFile.pluntoUnlocked = true;
        SaveManager.saveWhenAble = true;
        SaveManager.prioritySave = true;
        managerDone = true;
    }

    /// <summary>
    /// Handles the states in priority order: cursor tween, then shudder, then camera pan, and only
    /// then the cooldown countdown.
    /// </summary>
    private void UpdateCursor()
    {
        if (cursorMoving)
        {
            // moveTimer runs from 0 to 1 as the Lerp factor. With cursorSpeed 8 the tween takes an
            // eighth of a second of deltaTime, so a larger cursorSpeed makes the cursor faster.
            moveTimer += Time.deltaTime * cursorSpeed;
            cursor.position = Vector3.Lerp(GetChallenge(lastCoord).transform.position - (Vector3)cursorOffset - Vector3.forward, GetChallenge(cursorCoord).transform.position - (Vector3)cursorOffset - Vector3.forward, moveTimer);
            // moveTimer can pass 1 on the last frame; Vector3.Lerp clamps, so the cursor lands
            // exactly on the tile.
            cursorMoving = moveTimer < 1.0f;
            if (!cursorMoving)
            {
                cooldownTimer = moveCooldown;
                moveTimer = 0.0f;
            }
        }
        else
        {
            if (shudderTimer > 0.0f)
            {
                // Jitters up to 0.05 units either way along the refused direction around the
                // cursor's resting spot.
                cursor.position = (Vector3)shudderDir * Random.Range(-0.05f, 0.05f) + (GetChallenge(cursorCoord).transform.position - (Vector3)cursorOffset - Vector3.forward);
                shudderTimer -= Time.deltaTime;
                if (shudderTimer <= 0.0f)
                {
                    // Ends the shudder exactly at rest and starts the input cooldown.
                    cursor.position = GetChallenge(cursorCoord).transform.position - (Vector3)cursorOffset - Vector3.forward;
                    cooldownTimer = moveCooldown;
                }
            }
            else
            {
                if (cameraMoving)
                {
                    gridCamera.transform.localPosition = Vector3.MoveTowards(gridCamera.transform.localPosition, cameraTarget, cameraSpeed * Time.deltaTime);
                    cameraMoving = gridCamera.transform.localPosition != cameraTarget;
                }
                else
                {
                    if (cooldownTimer > 0.0f)
                    {
                        cooldownTimer -= Time.deltaTime;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when the cursor changed tiles. Refused moves shudder, play a denial sound
    /// and return false. lastCoord is captured first so the tween starts from the old tile.
    /// </summary>
    private bool MoveCursor(Vector2 dir)
    {
        lastCoord = cursorCoord;
        if (cursorCoord.x < 0)
        {
            // On satura, vertical input is refused. Horizontal input enters column 6 (right) or
            // column 5 (left) on the remembered row, and only if that tile is unlocked.
            if (Mathf.FloorToInt(dir.y) != 0 || !GetChallenge(new Vector2((dir.x > 0) ? Mathf.FloorToInt(gridSize / 2) : (Mathf.FloorToInt(gridSize / 2) - 1), lastY)).unlocked)
            {
                shudderTimer = shudderTime;
                shudderDir = dir;
                SoundManager.Play("GUI/MenuDenied");
                return false;
            }
            else if (Mathf.FloorToInt(dir.x) == 0)
            {
                return false;
            }
            else
            {
                cursorCoord = new Vector2((dir.x > 0) ? Mathf.FloorToInt(gridSize / 2) : (Mathf.FloorToInt(gridSize / 2) - 1), lastY);
                cameraMoving = true;
                // Picks the half to show from the row. Example: lastY 5 gives Sign(−0.9) = −1,
                // camera at y −3; lastY 6 gives Sign(0.1) = +1, y +3.
                cameraTarget = Vector3.up * Mathf.Sign(lastY - Mathf.FloorToInt(gridSize / 2) + 0.1f) * 3.0f - Vector3.forward * 10.0f;
            }
        }
        else
        {
            // With satura unlocked in adventure, crossing the middle columns (right from column 5
            // or left from column 6) on row 5 or 6 enters satura. Example: (5,6) moving right
            // stores lastY 6 and centres the camera.
            if (saturaUnlocked && !isSpace && ((dir.x > 0 && Mathf.FloorToInt(cursorCoord.x) == Mathf.FloorToInt(gridSize / 2) - 1) || (dir.x < 0 && Mathf.FloorToInt(cursorCoord.x) == Mathf.FloorToInt(gridSize / 2))) && (Mathf.FloorToInt(cursorCoord.y) == Mathf.FloorToInt(gridSize / 2) - 1 || Mathf.FloorToInt(cursorCoord.y) == Mathf.FloorToInt(gridSize / 2)))
            {
                lastY = Mathf.FloorToInt(cursorCoord.y);
                cursorCoord = new Vector2(-1, -1);
                cameraMoving = true;
                cameraTarget = Vector3.zero - Vector3.forward * 10.0f;
            }
            else
            {
                Vector2 newCoord = cursorCoord + dir;
                // The bounds tests must stay before GetChallenge, which indexes challengeGrid
                // directly. In space the centre tile (5,5) stays closed until plunto is unlocked.
                if (newCoord.x < 0 || newCoord.x >= gridSize || newCoord.y < 0 || newCoord.y >= gridSize || !GetChallenge(newCoord).unlocked || (isSpace && cursorCoord + dir == Vector2.one * 5 && !pluntoUnlocked))
                {
                    shudderTimer = shudderTime;
                    shudderDir = dir;
                    SoundManager.Play("GUI/MenuDenied");
                    return false;
                }
                else
                {
                    cursorCoord = newCoord;
                    // Crossing the middle row mirrors cameraTarget's y. Example: (0,−3,−10)
                    // becomes (0,3,−10).
                    if ((gridCamera.transform.position.y < 0 && cursorCoord.y >= gridSize / 2) || (gridCamera.transform.position.y > 0 && cursorCoord.y < gridSize / 2))
                    {
                        cameraMoving = true;
                        cameraTarget = Vector3.Scale(cameraTarget, new Vector3(1, -1, 1));
                    }
                }
            }
        }
        // Shared by every accepted move: start the tween, refresh the panel and pick the area's
        // music.
        cursorMoving = true;
        moveTimer = 0.0f;
        UpdateDisplays();
        SetMusic(cursorCoord);
        return true;
    }

    private void UpdateDisplays(bool newMedals = false)
    {
        Challenge temp = GetChallenge(cursorCoord);
        // World −1 means satura. Otherwise it is the same bit scheme as GoToChallenge: +1 for x >
        // 5, +2 for y > 5.
        int tempWorld = 0;
        if (cursorCoord.x < 0)
        {
            tempWorld = -1;
        }
        else
        {
            if (cursorCoord.x > 5)
            {
                tempWorld++;
            }
            if (cursorCoord.y > 5)
            {
                tempWorld += 2;
            }
        }
        display.SetName(temp.name);
        display.SetWorld(tempWorld);
        display.SetDescription(temp.description);
        display.SetClearTimes(temp.clearTimes);
        display.SetRecord(temp.recordTime);
        display.SetRecordMedals(temp.completeRating, newMedals);
        display.SetDifficultyColor(temp.difficulty);
        // newMedals is passed through to the display for both the medal row and the total.
        display.SetMedals(medals, newMedals);
    }

    /// <summary>
    /// Builds challengeGrid from every Challenge in the scene, skipping the satura one (negative
    /// x). It returns false without loading on a duplicate coordinate or when the count is not
    /// gridSize², for example 144 in adventure. Otherwise it returns whether save data loaded.
    /// </summary>
    private bool InitGrid()
    {
        int counter = 0;
        challengeGrid = new Challenge[gridSize, gridSize];
        Challenge[] challenges = FindObjectsOfType<Challenge>();
        foreach (Challenge challenge in challenges)
        {
            if (challenge.coord.x >= 0)
            {
                if (challengeGrid[Mathf.FloorToInt(challenge.coord.x), Mathf.FloorToInt(challenge.coord.y)] == null)
                {
                    challengeGrid[Mathf.FloorToInt(challenge.coord.x), Mathf.FloorToInt(challenge.coord.y)] = challenge;
                }
                else
                {
                    return false;
                }
                counter++;
            }
        }
        if (counter != gridSize * gridSize)
        {
            return false;
        }
        bool loaded = LoadProgress();
        if (loaded)
        {
            if (!isSpace)
            {
                // Restores the end state of the unlock animations without replaying them:
                // quadrants 0.5 units apart and satura at full width.
                if (saturaUnlocked)
                {
                    forest.transform.position -= Vector3.right * 0.5f;
                    tropical.transform.position += Vector3.right * 0.5f;
                    prison.transform.position -= Vector3.right * 0.5f;
                    spooky.transform.position += Vector3.right * 0.5f;
                    satura.transform.localScale = new Vector3(1, 1, 1);
                }

                for (int i = 0; i < 4; i++)
                {
                    if (posterUnlocked[i])
                    {
                        // Same 2-unit forward shift UnlockPoster applies.
                        poster[i].transform.position -= Vector3.forward * 2.0f;
                    }
                }
            }
            else
            {
                if (pluntoUnlocked)
                {
                    Destroy(pluntoPortal);
                    satura.transform.localScale = new Vector3(1, 1, 1);
                }
                if (spacePosterUnlocked)
                {
                    poster[0].transform.position -= Vector3.forward * 2.0f;
                }
            }
        }
        else
        {
            // With no save arrays, space still needs fragmentStart filled and uncollected
            // fragments parked over their tiles, as LoadProgress does when loading succeeds.
            if (isSpace)
            {
                fragmentStart = new Vector3[6];
                for (int i = 0; i < gridSize * gridSize; i++)
                {
                    Challenge temp = GetChallenge(new Vector2(i % gridSize, Mathf.FloorToInt(i / gridSize)));
                    if (temp.fragmentNum != -1)
                    {
                        fragmentStart[temp.fragmentNum] = display.fragments[temp.fragmentNum].transform.position;
                        if (!temp.complete)
                        {
                            display.fragments[temp.fragmentNum].transform.localScale = Vector3.one;
                            display.fragments[temp.fragmentNum].transform.position = temp.transform.position - Vector3.forward;
                        }
                    }
                }
                if (GetChallenge(new Vector2(5, 5)).complete)
                {
                    Destroy(tinyPlunto);
                }
            }
        }
        return loaded;
    }

    /// <summary>
    /// Adventure checks every tile of the poster's quadrant. An even index covers columns 0 to 5
    /// and an odd one columns 6 to 11; an index below 2 covers rows 0 to 5, otherwise rows 6 to 11.
    /// Example: 3 scans x and y from 6 to 11. Space only needs the centre tile.
    /// </summary>
    private bool CheckComplete(int tarPost)
    {
        Debug.Log("Checking poster " + tarPost);
        if (!isSpace)
        {
            int half = Mathf.FloorToInt(gridSize / 2);
            for (int i = (tarPost % 2 == 0) ? 0 : half; i < ((tarPost % 2 == 0) ? half : gridSize); i++)
            {
                for (int j = (tarPost < 2) ? 0 : half; j < ((tarPost < 2) ? half : gridSize); j++)
                {
                    if (!GetChallenge(new Vector2(i, j)).complete)
                    {
                        Debug.Log("Failed test at " + i + "," + j);
                        return false;
                    }
                }
            }
        }
        else
        {
            return GetChallenge(new Vector2(5, 5)).complete;
        }
        return true;
    }

    /// <summary>
    /// Returns false and leaves the tiles untouched when any of the three saved arrays is empty.
    /// Slot i holds tile (i % gridSize, i / gridSize); for example tile (3,2) is slot 27 in
    /// adventure. Adventure arrays carry one extra slot, number 144, for satura, so shorter arrays
    /// would throw.
    /// </summary>
    private bool LoadProgress()
    {
        Debug.Log("Blah?");
        if (!isSpace)
        {
            bool[] unlocked = SaveManager.saveFile.challengeUnlocked;
            if (unlocked.Length == 0)
            {
                Debug.Log("Array Not Found");
                return false;
            }
            bool[] complete = SaveManager.saveFile.challengeComplete;
            if (complete.Length == 0)
            {
                Debug.Log("Array Not Found");
                return false;
            }
            float[] records = SaveManager.saveFile.challengeRecord;
            if (records.Length == 0)
            {
                Debug.Log("Array Not Found");
                return false;
            }
            for (int i = 0; i < gridSize * gridSize; i++)
            {
                Challenge temp = GetChallenge(new Vector2(i % gridSize, Mathf.FloorToInt(i / gridSize)));
                temp.SetUnlocked(unlocked[i]);
                temp.recordTime = records[i];
                temp.SetComplete(complete[i]);
            }
            Challenge tempSatura = GetChallenge(new Vector2(-1, -1));
            tempSatura.SetUnlocked(unlocked[gridSize * gridSize]);
            tempSatura.recordTime = records[gridSize * gridSize];
            tempSatura.SetComplete(complete[gridSize * gridSize]);
            // Static flags come from their own save fields, separate from the arrays.
            saturaUnlocked = SaveManager.saveFile.saturaUnlocked;
            posterUnlocked[0] = SaveManager.saveFile.posterUnlocked0;
            posterUnlocked[1] = SaveManager.saveFile.posterUnlocked1;
            posterUnlocked[2] = SaveManager.saveFile.posterUnlocked2;
            posterUnlocked[3] = SaveManager.saveFile.posterUnlocked3;
            medals = SaveManager.saveFile.challengeMedals;
            return true;
        }
        bool[] unlockedSpace = SaveManager.saveFile.challengeSpaceUnlocked;
        if (unlockedSpace.Length == 0)
        {
            return false;
        }
        bool[] completeSpace = SaveManager.saveFile.challengeSpaceComplete;
        if (completeSpace.Length == 0)
        {
            return false;
        }
        float[] recordsSpace = SaveManager.saveFile.challengeSpaceRecord;
        if (recordsSpace.Length == 0)
        {
            return false;
        }
        // The space branch also records fragment rest positions and parks fragments of uncleared
        // tiles one unit in front of their tiles.
        fragmentStart = new Vector3[6];
        for (int i = 0; i < gridSize * gridSize; i++)
        {
            Challenge temp = GetChallenge(new Vector2(i % gridSize, Mathf.FloorToInt(i / gridSize)));
            temp.SetUnlocked(unlockedSpace[i]);
            temp.recordTime = recordsSpace[i];
            temp.SetComplete(completeSpace[i]);
            if (isSpace && temp.fragmentNum != -1)
            {
                fragmentStart[temp.fragmentNum] = display.fragments[temp.fragmentNum].transform.position;
                if (!temp.complete)
                {
                    display.fragments[temp.fragmentNum].transform.localScale = Vector3.one;
                    display.fragments[temp.fragmentNum].transform.position = temp.transform.position - Vector3.forward;
                }
            }
        }
        pluntoUnlocked = SaveManager.saveFile.pluntoUnlocked;
        spacePosterUnlocked = SaveManager.saveFile.spacePosterUnlocked;
        medals = SaveManager.saveFile.challengeSpaceMedals;
        return true;
    }

    /// <summary>
    /// Writes the same layout LoadProgress reads: slot i for tile (i % gridSize, i / gridSize),
    /// plus the satura slot in adventure only. Each mode has its own save fields, and the data is
    /// saved immediately.
    /// </summary>
    private void SaveProgress()
    {
        Debug.Log("Trying to save adventure");
        bool[] unlocked = new bool[gridSize * gridSize + (!isSpace ? 1 : 0)];
        bool[] complete = new bool[gridSize * gridSize + (!isSpace ? 1 : 0)];
        float[] records = new float[gridSize * gridSize + (!isSpace ? 1 : 0)];
        for (int i = 0; i < gridSize * gridSize; i++)
        {
            Challenge temp = GetChallenge(new Vector2(i % gridSize, Mathf.FloorToInt(i / gridSize)));
            unlocked[i] = temp.unlocked;
            complete[i] = temp.complete;
            records[i] = temp.recordTime;
        }
        if (!isSpace)
        {
            Challenge tempSatura = GetChallenge(new Vector2(-1, -1));
            // The satura unlocked slot comes from the static flag, not from the Challenge on the
            // satura object.
            unlocked[gridSize * gridSize] = saturaUnlocked;
            complete[gridSize * gridSize] = tempSatura.complete;
            records[gridSize * gridSize] = tempSatura.recordTime;
        }
        if (!isSpace)
        {
            SaveManager.saveFile.challengeUnlocked = unlocked;
            SaveManager.saveFile.challengeComplete = complete;
            SaveManager.saveFile.challengeRecord = records;
            SaveManager.saveFile.challengeMedals = medals;
        }
        else
        {
            SaveManager.saveFile.challengeSpaceUnlocked = unlocked;
            SaveManager.saveFile.challengeSpaceComplete = complete;
            SaveManager.saveFile.challengeSpaceRecord = records;
            SaveManager.saveFile.challengeSpaceMedals = medals;
        }
        SaveManager.saveWhenAble = true;
        SaveManager.SaveData(false);
    }

    /// <summary>
    /// The cursor is the child Animator's transform, placed under tile (0,0). CheckManager may move
    /// it on return from a challenge.
    /// </summary>
    private void InitCursor()
    {
        cursorAnimator = gameObject.GetComponentInChildren<Animator>();
        cursorAnimator.SetBool("isSpace", isSpace);
        cursor = cursorAnimator.transform;
        cursorOffset = Vector2.up * (isSpace ? 1.5f : 0.5f);
        cursor.position = GetChallenge(Vector2.zero).transform.position - (Vector3)cursorOffset - Vector3.forward;
        bool isFemale = GameManager.instance.GetComponent<CostumesManager>().GetCostume(mainPlayer).femaleSkeleton;
        AnimationSetter usedSetter = null;
        // Keeps the setters whose female flag matches the main player's costume and deactivates
        // the rest. When several match, the last one found is initialised.
        foreach (AnimationSetter tempSetter in gameObject.GetComponentsInChildren<AnimationSetter>())
        {
            if (tempSetter.female == isFemale)
            {
                usedSetter = tempSetter;
            }
            else
            {
                tempSetter.gameObject.SetActive(false);
            }
        }
        if (usedSetter != null)
        {
            usedSetter.InitializeFromOutside(mainPlayer, usedSetter.gameObject.GetComponent<SkeletonAnimation>());
            usedSetter.ChangeCurrentAnimation(1);
        }
    }

    /// <summary>
    /// Processes a finished run. It moves the cursor and camera to the played tile, updates the
    /// record and starts the medal coroutine, then destroys the manager so it is not found again.
    /// UpdateDisplays runs before the coroutine awards anything.
    /// </summary>
    private void CheckManager(ChallengeManager tempManager)
    {
        Challenge tempChallenge = GetChallenge(tempManager.challengeCoord);
        cursor.position = tempChallenge.transform.position - (Vector3)cursorOffset - Vector3.forward;
        cursorCoord = tempManager.challengeCoord;
        if (cursorCoord.x < 0)
        {
            // Row 5 is remembered so leaving satura lands on the middle rows, with the camera on
            // the lower half.
            lastY = 5;
        }
        SetMusic(cursorCoord);
        if (!isSpace)
        {
            if (cursorCoord.x < 0)
            {
                gridCamera.transform.localPosition = -Vector3.forward * 10.0f;
            }
            else
            {
                // Shows the half holding the cursor; cameraTarget matches it so no pan starts.
                gridCamera.transform.localPosition = Vector3.up * Mathf.Sign(cursor.localPosition.y) * 3.0f - Vector3.forward * 10.0f;
            }
            cameraTarget = gridCamera.transform.localPosition;
        }
        // The time is floored to whole units, and anything not above 0 counts as no clear.
        // Example: 37.8 becomes 37.
        tempManager.timer = Mathf.Floor(tempManager.timer);
        if (tempManager.timer > 0)
        {
            if (FindObjectOfType<PlayerSpawner>().PlayersNum() > 1)
            {
                StatTracker.ModStat("numCoopAdventure", 1);
            }
            // A negative record means none yet. A new or better time requests a save once input
            // resumes.
            if (tempChallenge.recordTime < 0)
            {
                tempChallenge.recordTime = tempManager.timer;
                saveWhenReady = true;
            }
            else
            {
                if (tempManager.timer < tempChallenge.recordTime)
                {
                    saveWhenReady = true;
                }
                tempChallenge.recordTime = Mathf.Min(tempManager.timer, tempChallenge.recordTime);
            }
            Debug.Log("Complete 0");
            // The thresholds are checked strictest first. Example: clearTimes {60, 45, 30} and a
            // time of 40 give target rating 1, so a tile with no medals gains two.
            if (tempManager.timer <= tempChallenge.clearTimes[2])
            {
                Debug.Log("Complete 1");
                StartCoroutine(CompleteChallenge(tempManager.challengeCoord, 2));
            }
            else if (tempManager.timer <= tempChallenge.clearTimes[1])
            {
                Debug.Log("Complete 2");
                StartCoroutine(CompleteChallenge(tempManager.challengeCoord, 1));
            }
            else if (tempManager.timer <= tempChallenge.clearTimes[0])
            {
                Debug.Log("Complete 3");
                StartCoroutine(CompleteChallenge(tempManager.challengeCoord, 0));
            }
            else
            {
                // Slower than every threshold: no medals, input resumes at once.
                managerDone = true;
            }
        }
        else
        {
            managerDone = true;
        }
        UpdateDisplays(true);
        Destroy(tempManager.gameObject);
    }

    /// <summary>
    /// Any negative x returns satura's Challenge. A non-negative coordinate outside the grid
    /// throws.
    /// </summary>
    private Challenge GetChallenge(Vector2 tarCoord)
    {
        if (tarCoord.x >= 0)
        {
            return challengeGrid[Mathf.FloorToInt(tarCoord.x), Mathf.FloorToInt(tarCoord.y)];
        }
        else
        {
            return satura.GetComponent<Challenge>();
        }
    }

    /// <summary>
    /// Recomputes the medal statistics from the grid and overwrites them. A tile rated r of 0 or
    /// more adds r + 1 medals and one first-medal count for its quadrant; r = 2 also adds a
    /// third-medal count. Example: rating 2 contributes 3 medals to both counters.
    /// </summary>
    private void VerifyStats()
    {
        int cMedals = 0;
        int cForest1 = 0;
        int cIsland1 = 0;
        int cPrison1 = 0;
        int cNightmare1 = 0;
        int cForest3 = 0;
        int cIsland3 = 0;
        int cPrison3 = 0;
        int cNightmare3 = 0;
        int cSpace1 = 0;
        int cSpace3 = 0;
        for (int i = 0; i < gridSize * gridSize; i++)
        {
            Challenge tempChallenge = GetChallenge(new Vector2(i % gridSize, Mathf.FloorToInt(i / gridSize)));
            Vector2 coord = tempChallenge.coord;
            if (coord.x >= 0 && tempChallenge.completeRating >= 0)
            {
                cMedals += tempChallenge.completeRating + 1;
                if (!isSpace)
                {
                    if (coord.x < gridSize / 2 && coord.y < gridSize / 2)
                    {
                        cForest1 += 1;
                    }
                    else if (coord.x >= gridSize / 2 && coord.y < gridSize / 2)
                    {
                        cIsland1 += 1;
                    }
                    else if (coord.x < gridSize / 2 && coord.y >= gridSize / 2)
                    {
                        cPrison1 += 1;
                    }
                    else if (coord.x >= gridSize / 2 && coord.y >= gridSize / 2)
                    {
                        cNightmare1 += 1;
                    }
                    if (tempChallenge.completeRating == 2)
                    {
                        if (coord.x < gridSize / 2 && coord.y < gridSize / 2)
                        {
                            cForest3 += 1;
                        }
                        else if (coord.x >= gridSize / 2 && coord.y < gridSize / 2)
                        {
                            cIsland3 += 1;
                        }
                        else if (coord.x < gridSize / 2 && coord.y >= gridSize / 2)
                        {
                            cPrison3 += 1;
                        }
                        else if (coord.x >= gridSize / 2 && coord.y >= gridSize / 2)
                        {
                            cNightmare3 += 1;
                        }
                    }
                }
                else
                {
                    cSpace1 += 1;
                    if (tempChallenge.completeRating == 2)
                    {
                        cSpace3 += 1;
                    }
                }
            }
        }
        // Adventure also adds satura's medals and its beaten flag.
        if (!isSpace)
        {
            Challenge tempChallenge = GetChallenge(new Vector2(-1, -1));
            if (tempChallenge.completeRating >= 0)
            {
                StatTracker.SetStat("saturaBeaten", 1);
                cMedals += tempChallenge.completeRating + 1;
            }
        }
        if (!isSpace)
        {
            StatTracker.SetStat("numMedals", cMedals);
            StatTracker.SetStat("numForest1Medal", cForest1);
            StatTracker.SetStat("numIsland1Medal", cIsland1);
            StatTracker.SetStat("numPrison1Medal", cPrison1);
            StatTracker.SetStat("numNightmare1Medal", cNightmare1);
            StatTracker.SetStat("numForest3Medals", cForest3);
            StatTracker.SetStat("numIsland3Medals", cIsland3);
            StatTracker.SetStat("numPrison3Medals", cPrison3);
            StatTracker.SetStat("numNightmare3Medals", cNightmare3);
            firstVisit = false;
        }
        else
        {
            StatTracker.SetStat("numSpaceMedals", cMedals);
            StatTracker.SetStat("numSpace1Medal", cSpace1);
            StatTracker.SetStat("numSpace3Medals", cSpace3);
        }
    }

    /// <summary>
    /// Maps the coordinate to the area's menu track. In adventure: satura, lower-left forest,
    /// upper-left prison, lower-right island, upper-right nightmare. Space always plays SpaceChill.
    /// </summary>
    private void SetMusic(Vector2 coord)
    {
        string song;
        if (!isSpace)
        {
            if (coord.x < 0)
            {
                song = "SaturaChill";
            }
            else if (coord.x < gridSize / 2)
            {
                if (coord.y < gridSize / 2)
                {
                    song = "ForestChill";
                }
                else
                {
                    song = "PrisonChill";
                }
            }
            else
            {
                if (coord.y < gridSize / 2)
                {
                    song = "IslandChill";
                }
                else
                {
                    song = "NightmareChill";
                }
            }
        }
        else
        {
            song = "SpaceChill";
        }
        // Nothing restarts if the track is already playing. moveCooldown is passed only when the
        // current track is another Chill track; any other track, such as a challenge theme, gets
        // 0.
        if (MusicManager.GetWhatIsPlaying() != song)
        {
            if (MusicManager.GetWhatIsPlaying().Contains("Chill"))
            {
                MusicManager.Play(song, true, moveCooldown);
            }
            else
            {
                MusicManager.Play(song, true, 0.0f);
            }
        }
    }
}
