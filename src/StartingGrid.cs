/*
 * Runs the start of a level: a scoreboard or adventure card, a countdown, then returning control
 * to the players. Start caches managers and either locks the camera for the countdown or, with no
 * time on the timer, activates any challenge at once. Update works frame by frame: it finds the
 * tagged players, disables their input and lays out scorecards, may swap start positions by score,
 * and fills the scorecards once. It then shows each whole second and, at zero, a go object while
 * it re-enables input, restores the camera and starts music. One second later the boards go and
 * updating stops.
 */
using UnityEngine;

public class StartingGrid : MonoBehaviour {
    /// <summary>
    /// Seconds until the go step. With the default 4 the first second shows nothing, then 3, 2 and
    /// 1 appear, each after the timer drops to that number.
    /// </summary>
    public float startingTimer = 4.0f;
    /// <summary>
    /// Scales Time.deltaTime in the countdown: 2 runs it twice as fast and 0 freezes it.
    /// </summary>
    public float startingTimerMultiplier = 1.0f;
    /// <summary>
    /// Only used offline, and cleared after SortPlayerStart runs once.
    /// </summary>
    public bool sortPlayersByScore = true;
    public bool displayScore = true;
    public bool sortScores = true;
    public Font timerFont;
    public GameObject scoreBoard;
    public TextMesh progressText, progressTotalText,
                     usuallyHiddenText,
                     levelNameFirstText, levelNameSecondText, levelNameOnlyText,
                     runTeamScore, colourMasterScore;
    public SpriteRenderer adventureScorecard;
    public LocalizedText adventureName;
    public GameObject scorecardPrefab;
    public GameObject countdownPrefab;
    public GameObject goPrefab;
    public string[] modeSprites;

    /// <summary>
    /// Highest score seen by SortPlayerStart; -1 lets any score of 0 or more replace it.
    /// </summary>
    int bestScore = -1;

    GameManager gameManager;
    CostumesManager costumesManager;

    LevelManager levelManager;
    /// <summary>
    /// Camera lock saved in Start and restored at go; the level manager's lock is forced true in
    /// between.
    /// </summary>
    bool lockCamera;

    GameObject[] playerList;
    /// <summary>
    /// Expected player count when a NetworkManager exists; otherwise it stays 0.
    /// </summary>
    int playerNum;
    /// <summary>
    /// Whole second last shown; a change in the timer's ceiling from this value marks a new second.
    /// </summary>
    int prevNumber;
    GUIStyle guiStyle;
    GameObject countdownObject;
    SpriteRenderer[] scoreBox;
    TextMesh[] scoreText;
    GameObject[] scoreSkeleton;
    Vector3 scoreBoardPos;
    /// <summary>
    /// Keeps the countdown sound to one play.
    /// </summary>
    bool soundPlayed = false;

    bool initialized = false;
    GameObject explanation;
    /// <summary>
    /// iAmDone turns true at go and is what CountdownOver returns; startingGridDone stops Update
    /// one second later; onlineControlCalled limits OnlineControl to one call.
    /// </summary>
    bool iAmDone = false,
         startingGridDone = false, onlineControlCalled = false;

    // Use this for initialization
    void Start()
    {
        gameManager = GameManager.instance;
        costumesManager = gameManager.gameObject.GetComponent<CostumesManager>();

        levelManager = GameObject.Find("_LevelManager").GetComponent<LevelManager>();

        // Starting from the timer's own ceiling means no number is shown until the timer crosses
        // the next whole second down.
        prevNumber = Mathf.CeilToInt(startingTimer);

        // With no time to count down, the camera is not locked and lockCamera keeps its default
        // false.
        if (startingTimer <= 0)
        {
            // If the starting timer has been reduced to zero, then start our challenge immediately
            GameObject cManager = GameObject.Find("_ChallengeManager(Clone)");

            if (cManager != null)
            {
                ChallengeManager cMan = cManager.GetComponent<ChallengeManager>();
                if (cMan != null)
                {
                    cMan.SetState(ChallengeState.Active);
                }
            }
        }
        else
        {
            lockCamera = levelManager.lockCamera;
            levelManager.lockCamera = true;
        }

        // Music that is not playing the current track is stopped here and started again at go.
        if (!MusicManager.GetIsPlaying(gameManager.currentMusic))
        {
            MusicManager.Stop();
        }

        if (NetworkManager.instance)
        {
            playerNum = NetworkManager.numberOfPlayers;
        }

        guiStyle = new GUIStyle();
        guiStyle.font = timerFont;
        guiStyle.fontSize = 150;
        guiStyle.alignment = TextAnchor.MiddleCenter;
        guiStyle.normal.textColor = Color.white;

        // The countdown and scorecards are placed relative to the scoreboard, or to the adventure
        // card when there is no scoreboard, so one of the two must be assigned.
        scoreBoardPos = scoreBoard ? scoreBoard.transform.position : adventureScorecard.transform.position;

        initialized = true;
    }

    void Update()
    {
        // Nothing runs before Start has finished or after the grid has closed one second past go.
        if (initialized && !startingGridDone)
        {
            // On the first update loop, grab each player object
            if (playerList == null || playerList.Length == 0)
            {
                playerList = GameObject.FindGameObjectsWithTag("Player");

                // disable each player until the timer is counted down
                foreach (GameObject player in playerList)
                {
                    PlayerInput playerInput = player.GetComponent<PlayerInput>();

                    // With no countdown, players keep their input from the first frame.
                    if (playerInput != null && startingTimer > 0)
                    {
                        playerInput.disableControl = true;
                    }
                }

                // Online, a list shorter than the expected count is emptied so the next frame
                // searches again; this frame's scorecard setup then runs with zero players and is
                // repeated on the retry.
                if (NetworkManager.instance && playerList.Length < playerNum)
                {
                    // this means not all players loaded, so try again next update loop...
                    playerList = new GameObject[0];
                    playerNum = NetworkManager.numberOfPlayers;
                }

                // set up the score boards, which just means move them onstage from off stage             
                if (!FindObjectOfType<ChallengeManager>())
                {
                    // this is a score target challenge
                    if (displayScore)
                    {
                        // Without a scoreboard, displayScore is cleared so the score-filling step
                        // below never runs.
                        if (scoreBoard == null)
                        {
                            displayScore = false;
                        }
                        else
                        {
                            // Grab each skeleton's name and link it to their player number (the TextMesh)
                            scoreBox = new SpriteRenderer[playerList.Length];
                            scoreText = new TextMesh[playerList.Length];
                            scoreSkeleton = new GameObject[playerList.Length];    // Array length is the number of players in the level

                            // Layout example for 4 players: (4 - 1) / 2 is integer division,
                            // giving 1, so the base x is 4, 0, -4 and -8. After -0.2 on even
                            // indices, +0.4, and +2 for an even player count, the cards sit at
                            // 6.2, 2.4, -1.8 and -5.6, and alternate between y -7.25 and -8.
                            for (int i = 0; i < playerList.Length; i++)
                            {
                                // find the spacing between scorecards based on how many there are (i.e. how many players are in this level
                                float xSpacing = ((float)((playerList.Length - 1) / 2) - (float)i) * 4;

                                if (i % 2 == 0)
                                {
                                    // even numbers offset to the right
                                    xSpacing -= 0.2f;
                                }

                                // add an offset for eight players, for example
                                xSpacing += 0.4f;
                                if (playerList.Length % 2 == 0)
                                {
                                    xSpacing += 2.0f;
                                }

                                // offset odd numbers lower than the even ones (i.e. one line is lower than the next - think of a swimming pool and the swimmers
                                float ySpacing = i % 2 == 0 ? -7.25f : -8.00f; // larger negative numbers move it lower

                                GameObject scoreBoardNode = Instantiate(scorecardPrefab, scoreBoardPos + new Vector3(xSpacing, ySpacing, -2.1f), transform.rotation);
                                scoreBoardNode.transform.parent = scoreBoard.transform;
                                scoreText[i] = scoreBoardNode.GetComponent<TextMesh>();

                                // Each scorecard prefab must have a child named "Scorebox" with a
                                // SpriteRenderer.
                                scoreBox[i] = scoreBoardNode.transform.FindChild("Scorebox").GetComponent<SpriteRenderer>();

                                MeshRenderer[] meshRenderers = scoreBoardNode.GetComponentsInChildren<MeshRenderer>();
                                foreach (MeshRenderer meshRend in meshRenderers)
                                {
                                    // The skeleton chosen here uses the costume at index i;
                                    // InitScore picks again using each player's number once the
                                    // order is known.
                                    if ((meshRend.gameObject.name == "GhostVal" && costumesManager.GetCostume(i).femaleSkeleton) ||
                                        (meshRend.gameObject.name == "GhostHue" && !costumesManager.GetCostume(i).femaleSkeleton))
                                    {
                                        scoreSkeleton[i] = meshRend.gameObject;
                                        // Make sure this skeleton is enabled
                                        meshRend.enabled = true;
                                    }
                                    else if (meshRend.gameObject.name == "GhostVal" || meshRend.gameObject.name == "GhostHue")
                                    {
                                        // Make sure the unused skeleton gets disabled to prevent both skeleta from being loaded
                                        meshRend.enabled = false;
                                    }
                                }

                                // if it's odd numbered index, then flip the y axis
                                if (i % 2 != 0)
                                {
                                    // Subtracting twice each value negates both x and y of the
                                    // local scale, e.g. (1, 1, 1) becomes (-1, -1, 1), turning the
                                    // box half a turn in the plane.
                                    scoreBox[i].transform.localScale -= new Vector3((scoreBox[i].transform.localScale.x * 2), (scoreBox[i].transform.localScale.y * 2), 0);
                                }
                            }
                        }
                    }
                    else if (scoreBoard != null)
                    {
                        // The score display is off, so the unused scoreboard is removed straight
                        // away.
                        Destroy(scoreBoard);
                    }
                }
                else
                {
                    // this is a challenge of some other type, so don't add a scoreboard because it will be wrong and confusing
                    if (scoreBoard != null)
                    {
                        Destroy(scoreBoard);
                    }

                    // Challenge levels show the adventure card with the level name in place of
                    // per-player scores.
                    adventureScorecard.enabled = true;
                    adventureName.Write(levelManager.levelName, false);
                    adventureName.GetComponent<Renderer>().enabled = true;
                }
            }
            else if (sortPlayersByScore && NetworkManager.instance == null)
            {
                // Runs on the frame after the players are found, and only offline.
                SortPlayerStart();

                sortPlayersByScore = false;
            }

            // after the scoreboards are moved, fill them with the players and their scores
            if (playerList.Length != 0 && displayScore)
            {
                // Scores are filled once the scorecards exist, or right away in a challenge, where
                // InitScore only updates the team score.
                if ((scoreBox != null && scoreBox.Length != 0) || FindObjectOfType<ChallengeManager>())
                {
                    if (playerList.Length > 1 && sortScores)
                    {
                        // SortPlayerList leaves playerList in descending score order; InitScore
                        // then builds its own ascending order from it.
                        SortPlayerList();
                    }

                    // only do once...
                    InitScore();

                    // Clearing displayScore makes this fill happen only once.
                    displayScore = false;
                }
            }

            // countdown until the level starts, followed by the real level score counter
            if (LevelTransition.instance == null)
            {
                // The countdown waits until no level transition is active; online, OnlineControl
                // is called on its first running frame.
                if (NetworkManager.instance && !onlineControlCalled)
                {
                    onlineControlCalled = true;
                    GameManager.instance.OnlineControl();
                }

                startingTimer -= Time.deltaTime * startingTimerMultiplier;

                // One second after go the boards are removed and Update stops for good; the go
                // object itself is not destroyed here.
                if (startingTimer <= -1.0f)
                {
                    if (scoreBoard != null)
                    {
                        Destroy(scoreBoard);
                    }

                    if (adventureScorecard && adventureScorecard.enabled)
                    {
                        adventureScorecard.enabled = false;
                        adventureName.GetComponent<Renderer>().enabled = false;
                    }

                    startingGridDone = true;
                    return;
                }
                else if (Mathf.CeilToInt(startingTimer) != prevNumber)
                {
                    // When the timer steps, for example from 3.0 to 2.98, the ceiling changes from
                    // 3 to 2 and the previous digit is replaced.
                    prevNumber = Mathf.CeilToInt(startingTimer);
                    if (countdownObject != null)
                    {
                        Destroy(countdownObject);
                    }

                    if (startingTimer > 0.0f)
                    {
                        // Snapping the timer back to the whole number gives each digit a full
                        // second, whatever the overshoot in this frame.
                        startingTimer = prevNumber;

                        countdownObject = Instantiate(countdownPrefab, scoreBoardPos + new Vector3(0, -10.936f, -3), transform.rotation);
                        TextMesh countdownText = countdownObject.GetComponent<TextMesh>();
                        countdownText.text = Mathf.Ceil(startingTimer).ToString();

                        // Play sound effect
                        if (Mathf.Ceil(startingTimer) == 3 && !soundPlayed)
                        {
                            // Only the digit 3 plays the countdown sound, and only once.
                            SoundManager.Play("GUI/Countdown");
                            soundPlayed = true;
                        }
                    }
                    else
                    {
                        // Between 0 and -1 the timer's ceiling stays 0, so the go object is made
                        // once and then stays until the end.
                        countdownObject = Instantiate(goPrefab, scoreBoardPos + new Vector3(0, -10.936f, -3), transform.rotation);
                        LocalizedText explanationText = countdownObject.GetComponent<LocalizedText>();
                        TextMesh countdownText = countdownObject.GetComponent<TextMesh>();

                        if (explanationText)
                        {
                            explanationText.Write(levelManager.startingComment, false);
                        }

                        if (countdownText)
                        {
                            // The font shrinks 6 points per character from 135, so a 5-character
                            // text gets size 105.
                            countdownText.fontSize = 135 - (countdownText.text.Length * 6);
                        }

                        foreach (GameObject player in playerList)
                        {
                            if (player != null)
                            {
                                PlayerInput playerInput = player.GetComponent<PlayerInput>();
                                if (playerInput != null)
                                {
                                    // Players whose object was destroyed since the list was built
                                    // are skipped.
                                    playerInput.disableControl = false;
                                }
                            }
                        }

                        // The lock value saved in Start is restored here.
                        levelManager.lockCamera = lockCamera;

                        if (!MusicManager.GetIsPlaying(gameManager.currentMusic))
                        {
                            MusicManager.Play(gameManager.currentMusic, true);
                        }

                        // switch the ChallengeManager state if it exists, it should be running before the countdown
                        GameObject cManager = GameObject.Find("_ChallengeManager(Clone)");
                        // The challenge is looked up by the name of its instantiated clone.
                        if (cManager != null)
                        {
                            ChallengeManager cMan = cManager.GetComponent<ChallengeManager>();
                            if (cMan != null)
                            {
                                cMan.SetState(ChallengeState.Active);
                            }
                        }

                        // From here on, CountdownOver returns true.
                        iAmDone = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reorders playerList by descending score. For each i, it compares with every earlier j and
    /// swaps whenever the later score is strictly greater. Example: scores [1, 3, 2] become [3, 1,
    /// 2] at i = 1, then [3, 2, 1] at i = 2. Each player must have a MovementController.
    /// </summary>
    void SortPlayerList()
    {
        GameManager gameManager = GameManager.instance;
        MovementController movement;
        int[] scores = new int[playerList.Length];
        int tempInt;

        // store player movement and scores in arrays for sorting
        for (int i = 0; i < playerList.Length; i++)
        {
            movement = playerList[i].GetComponent<MovementController>();
            scores[i] = gameManager.getScore(movement.playerNum);
        }

        // selection sort (good for small arrays since it doesn't require the recursive stuff of a quicksort O( nlog n )
        for (int i = 1; i < playerList.Length; i++)
        {
            for (int j = 0; j < i; j++)
            {
                if (scores[i] > scores[j])
                {
                    // sort scores (int)
                    tempInt = scores[i];
                    scores[i] = scores[j];
                    scores[j] = tempInt;

                    // sort playerList (GameObject)
                    GameObject tempObj = playerList[i];
                    playerList[i] = playerList[j];
                    playerList[j] = tempObj;
                }
            }
        }
    }

    /// <summary>
    /// For each player, every other player lower on the y axis is checked; if this player's score
    /// is higher, the two swap positions, so higher scorers move down. Later comparisons in the
    /// same loop use the swapped positions.
    /// </summary>
    void SortPlayerStart()
    {
        // Sorts stage along x-axis based on score

        GameManager gameManager = GameManager.instance;

        int player1Num;
        int player2Num;
        int score1Num;


        for (int i = 0; i < playerList.Length; i++)
        {
            if (playerList[i] && playerList[i].GetComponent<MovementController>())
            {
                player1Num = playerList[i].GetComponent<MovementController>().playerNum;

                score1Num = gameManager.getScore(player1Num);

                // Only records the best score; no position depends on it here.
                if (score1Num > bestScore)
                {
                    bestScore = score1Num;
                }

                foreach (GameObject player in playerList)
                {
                    if (playerList[i] && player && playerList[i] != player)
                    {
                        if (playerList[i].transform.position.y > player.transform.position.y)
                        {
                            player2Num = player.GetComponent<MovementController>().playerNum;

                            if (score1Num > gameManager.getScore(player2Num))
                            {
                                Vector3 tempStart = playerList[i].transform.position;

                                playerList[i].transform.position = player.transform.position;
                                player.transform.position = tempStart;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds an ascending score order, fills scorecards and level progress outside challenges, and
    /// in the RunTeam mode shows the team and solo totals.
    /// </summary>
    void InitScore()
    {
        GameManager gameManager = GameManager.instance;
        MovementController movement;

        GameObject[] orderedPlayerList = new GameObject[playerList.Length];

        // Bubble sort the player list by score
        for (int i = 0; i < playerList.Length; i++)
        {
            orderedPlayerList[i] = playerList[i];

            for (int j = 0; j < i; j++)
            {
                // This swap when the earlier score is greater gives ascending order: scores [3, 1,
                // 2] become [1, 3], then [1, 2, 3]. Scorecard 0, placed at the largest x offset,
                // thus shows the lowest score.
                if (gameManager.getScore(orderedPlayerList[j].GetComponent<MovementController>().playerNum) > gameManager.getScore(orderedPlayerList[i].GetComponent<MovementController>().playerNum))
                {
                    GameObject placeHolder = orderedPlayerList[i];
                    orderedPlayerList[i] = orderedPlayerList[j];
                    orderedPlayerList[j] = placeHolder;
                }
            }
        }

        if (!FindObjectOfType<ChallengeManager>())        // checks if we're doing a challenge (i.e. adventure levels) - if so, we won't display the progress, because that's what the challengescoretext is in place to do.
        {
            for (int i = 0; i < orderedPlayerList.Length; i++)
            {
                // The board sprite depends on the game mode, so modeSprites needs an entry for
                // each mode index used.
                scoreBoard.GetComponent<SpriteRenderer>().sprite = (Sprite)Resources.Load(LocalizedImage.GetImagePath(modeSprites[gameManager.gameMode]), typeof(Sprite));

                movement = orderedPlayerList[i].GetComponent<MovementController>();

                // Don't display the colour box until you know what the score is...
                scoreBox[i].color = costumesManager.GetColor(movement.playerNum);

                scoreText[i].text = gameManager.getScore(movement.playerNum).ToString();

                // The skeleton is picked again using the player's own number, and the non-matching
                // ghost is hidden before its animation is set up.
                if (scoreSkeleton[i])
                {
                    MeshRenderer[] meshRenderers = scoreText[i].gameObject.GetComponentsInChildren<MeshRenderer>();
                    foreach (MeshRenderer meshRend in meshRenderers)
                    {
                        if ((meshRend.gameObject.name == "GhostVal" && costumesManager.GetCostume(movement.playerNum).femaleSkeleton))
                        {
                            scoreSkeleton[i] = meshRend.gameObject;
                        }
                        else if ((meshRend.gameObject.name == "GhostHue" && !costumesManager.GetCostume(movement.playerNum).femaleSkeleton))
                        {
                            scoreSkeleton[i] = meshRend.gameObject;
                        }
                        else if (meshRend.gameObject.name == "GhostVal" || meshRend.gameObject.name == "GhostHue")
                        {
                            meshRend.enabled = false;
                        }
                    }

                    scoreSkeleton[i].GetComponent<AnimationSetter>().InitializeFromOutside(movement.playerNum, scoreSkeleton[i].GetComponent<SkeletonAnimation>());
                }

                // Display the level names for each level on the level board
                if (!levelNameOnlyText.GetComponent<LocalizedText>())
                {
                    // Adds a LocalizedText if the object lacks one, so Write below always has a
                    // target.
                    levelNameOnlyText.gameObject.AddComponent<LocalizedText>();
                }

                levelNameOnlyText.GetComponent<LocalizedText>().Write(levelManager.levelName, false);

                // On a tie the progress counters and level name are hidden and the usually hidden
                // text is shown.
                if (GameManager.instance.isItTie())
                {
                    progressText.GetComponent<Renderer>().enabled = false;
                    progressTotalText.GetComponent<Renderer>().enabled = false;
                    levelNameOnlyText.GetComponent<Renderer>().enabled = false;
                    usuallyHiddenText.GetComponent<Renderer>().enabled = true;
                }
                else
                {
                    // Example: levelCount 5, scenesBeforeRun 2 and playListLength 6 display "3"
                    // and "/6".
                    progressText.text = (gameManager.levelCount - gameManager.scenesBeforeRun).ToString() + "";
                    progressTotalText.text = "/" + gameManager.playListLength.ToString();
                }
            }
        }

        int score = 0;

        if (gameManager.gameMode == (int)gameModes.RunTeam)
        {
            runTeamScore.GetComponent<Renderer>().enabled = true;

            score = 0;

            // A GetGamePad result of -1 is treated as pad 0.
            int gamePad = InputParser.GetGamePad() == -1 ? 0 : InputParser.GetGamePad();

            // Slots 0 to 8 are summed except the gamePad slot, whose score goes to
            // colourMasterScore; e.g. for pad 2 the team total is slots 0, 1 and 3 to 8.
            for (int i = 0; i < 9; i++)
            {
                if (i != gamePad)
                {
                    score += gameManager.getScore(i);
                }
            }

            runTeamScore.GetComponent<Renderer>().enabled = true;
            runTeamScore.text = score.ToString();

            colourMasterScore.GetComponent<Renderer>().enabled = true;
            colourMasterScore.text = gameManager.getScore(gamePad).ToString();
        }
    }

    /// <summary>
    /// True from the go step onward; it never resets for this instance.
    /// </summary>
    public bool CountdownOver()
    {
        return iAmDone;
    }
}
