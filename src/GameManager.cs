/*
 * Keeps one scene-surviving manager that owns match state: the ordered list of scene indices to
 * play, per-player scores and stats, the game mode, the active colour set and the pause state.
 * GeneratePlayList turns a requested list, including random placeholders, into playList.
 * GetNextLevel then hands its entries out one by one, inserting extra levels on a tie, and
 * CreateTransition spawns the object that moves to the chosen scene. Update polls pause input
 * every frame, and OnLevelWasLoaded resets pause, palette, menu selection and music for each new
 * scene. Online, Photon RPCs carry the playlist, seed, scores, stats and hill state from the
 * master client to the others.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : Photon.MonoBehaviour {

    /// <summary>
    /// Set by the first Awake; any later copy of this component destroys its own GameObject, so
    /// code elsewhere can reach the surviving manager through this field.
    /// </summary>
    public static GameManager instance;
    /// <summary>
    /// Static, so it is shared by all instances and survives scene loads; OnLevelWasLoaded turns it
    /// off on MenuPress, on for the online menu scene and off in any networked scene.
    /// </summary>
    private static bool padCamEnabled;
    
    /// <summary>
    /// When true, GeneratePlayList reserves a final slot and fills it with victoryScreenNumber.
    /// </summary>
    public bool autoAddEnd = true;
    public string currentMusic = "MainGameplayIntro";
    /// <summary>
    /// The live colours; SetPalette overwrites indices 0 to 3, and randColor draws indices in the
    /// range 0 to colorSet.Length - 1.
    /// </summary>
    public Color[] colorSet;
    public ColourSet[] colourPalettes;
    /// <summary>
    /// Scene build indices handed out in order by GetNextLevel, with levelCount as the cursor.
    /// </summary>
    public int[] playList;
    /// <summary>
    /// When false, GeneratePlayList rerolls any random pick that matches an earlier slot inside the
    /// repeat window.
    /// </summary>
    public bool allowRepeatedLevels;
    /// <summary>
    /// When true, CalculateRepeatAllowance shrinks the repeat window to the number of unlocked
    /// levels in the mode's range.
    /// </summary>
    public bool limitRepeatedLevels;
    public int onlineMenuNumber;
    public int gameSettingsNumber;
    public int optionsNumber;
    public int galleryNumber;
    public int victoryScreenNumber;
    public int explainAdventureNumber;
    public int explainColourmasterNumber;
    /// <summary>
    /// Each Low/High pair is an inclusive range of build indices; callers pass High + 1 to
    /// Random.Range, whose int upper bound is exclusive.
    /// </summary>
    public int randomRunEasyLow;
    public int randomRunEasyHigh;
    public int randomRunMediumLow;
    public int randomRunMediumHigh;
    public int randomRunHardLow;
    public int randomRunHardHigh;
    public int randomArenaRangeLow;
    public int randomArenaRangeHigh;
    public int randomKothRangeLow;
    public int randomKothRangeHigh;
    public int challengeMenuNumber;
    public int bowhemothNumber;
    public int spaceChallengeMenuNumber;

    // space adventure exclusive:
    public int[] lockedLevelsSpace;

    /// <summary>
    /// Indexed by player number; Update lets a player toggle pause only while that player's entry
    /// is true.
    /// </summary>
    public bool[] playersAlive = new bool[9];

    public Font[] fonts;
    public Font[] jpFonts;
    public Texture[] fontMaterials;
    public Texture[] jpFontMaterials;

    // GAME RULE VARIABLES ************************************
    public int gameMode;
    /// <summary>
    /// Filled by GetNextLevel's tie scan and read through getTiedPlayer.
    /// </summary>
    bool[] tiedPlayers = new bool[9];
    /// <summary>
    /// Count of playList entries already handed out, so the next entry is playList[levelCount]. It
    /// is reset to 0 whenever a new list is built or received.
    /// </summary>
    public int levelCount;
    /// <summary>
    /// Stays at -1 until a playlist is generated or synced, which records the scene it was built
    /// from.
    /// </summary>
    int startScene = -1;
    public int scenesBeforeRun;
    /// <summary>
    /// Set to the requested level count by GeneratePlayList but to playList.Length - 1 by
    /// SyncPlayList; OnlineControl compares it with onlineGameNum.
    /// </summary>
    public int playListLength;

    public PlayerStats[] playerStats;

    public GameObject pausePrefab;
    public GameObject pauseBackPrefab;
    public GameObject colourMasterPrefab;
    public GameObject transition;
    public float secondsForBack;

    // CONTROLS ************************************
    private GameObject controlsInstance1;
    private GameObject controlsInstance2;
    public GameObject[] controlsPrefabs;

    // COLOR SPECIALS ************************************
    private int lastColor = -1;

    /// <summary>
    /// Twenty colour indices in 0 to 3 with no two neighbours equal; the array is regenerated from
    /// a shared seed so every online client walks the same sequence.
    /// </summary>
    int[] colorBuffer = new int[20];

    /// <summary>
    /// For each of the first four colours, how many offline picks have passed since it was last
    /// chosen; randColor uses it to force a colour that has been skipped too long.
    /// </summary>
    int[] aColorsLastTime = new int[4];

    /// <summary>
    /// Read cursors into colorBuffer for front and back picks; both are reset whenever the buffer
    /// is regenerated.
    /// </summary>
    int nextBuffer = 0;
    int nextBufferBack = 0;
    // Other ************************************
    int[] score;

    bool savesRestared = false;
    public PowerupTypes[] frontPowerups;
    public PowerupTypes[] midPowerups;
    public PowerupTypes[] backPowerups;
    public PowerupTypes[] arenaPowerups;
    public PowerupTypes[] kothPowerups;
    public PowerupTypes[] colourmasterPowerups;

    public PowerupPackageTypes powerupPackage;
    public LevelDifficulty levelDifficulty;

    public AudioClip audioWhenSelected;
    private AudioClip currentAudio;

    //CHEATS
    public bool unlockAllCheat;
    public bool godCheat;
    public bool abowminationCheat;
    public bool peteyCheat;
    public bool animationsCheat;
    // --- Testing variables ---
    public bool noJapanese;
    public Language forceStartLanguage;
    
    public bool spaceAdventure;

    public bool shufflePalettes;

    //PAUSING
    bool paused;
    /// <summary>
    /// Time scale and song saved when pausing so unpausing can restore them.
    /// </summary>
    float prevTimescale;
    string prevSongName;
    /// <summary>
    /// -1 when nobody holds the pause, 99 for the value InputParser.GetPause reports outside the
    /// player range, otherwise the index of the player who paused.
    /// </summary>
    int whoPaused = -1;
    GameObject pauseInstance;
    GameObject pauseBackInstance;
    /// <summary>
    /// When set, the next loaded scene reselects whichever MenuObject is flagged comeBackHere.
    /// </summary>
    bool goingBackInMenu;
    string errorMessage;

    private int minPlayers;
    private int maxPlayers;
    /// <summary>
    /// Number of requested levels in the current playlist; GetNextLevel and IsItTheLastLevel
    /// compare levelCount against it.
    /// </summary>
    private int lastLevel;

    bool thereIsATie;

    /// <summary>
    /// False from the start of each scene load until the palette has been applied; read through
    /// IsPaletteReady.
    /// </summary>
    bool paletteReady;

    public EOSSettings epicSettings;

    /// <summary>
    /// Copy of the last requested list, reused by GeneratePlayList when repeatPlayList is set.
    /// </summary>
    private int[] savedPlayList;
    /// <summary>
    /// Levels played online in the current playlist; OnlineControl ends the run once it passes
    /// playListLength.
    /// </summary>
    private int onlineGameNum;

    /// <summary>
    /// Looked up again on every scene load; it is null outside challenge scenes.
    /// </summary>
    ChallengeManager tempChallenge;

    // =====================FUNCTIONS========================== ***************************************************************
    void Awake() {
        // A duplicate destroys itself, so only the first instance prepares the dictionaries once
        // and is kept alive across scene loads.
        if ( instance != null && instance != this ) {
            Destroy( gameObject );
        } else {
            instance = this;
            LocalizationDictionary.PrepareDictionaries();

            DontDestroyOnLoad( gameObject );
            
        }
    }

    // Use this for initialization
    void Start() {

        UnityEngine.Debug.Log( "Steam Version" );

        // The cheat runs before anything else, so the unlock state is set before the menus read
        // it.
        if ( unlockAllCheat ) {
            UnlockTracker.UnlockAll();
        }

        // Input joining and saved options are applied only when the game boots into scene 0. A
        // scene started any other way only pulls its palette from the level manager.
        if ( Application.loadedLevel == 0 ) {
            InputParser.Join( true );

            if ( SaveManager.saveFile.optionsSaved ) {
                // Saved options are copied into MenuObjectSettings and pushed on to the music and
                // sound managers so both agree on the volumes.
                MenuObjectSettings.fun = ( FunTypes )SaveManager.saveFile.fun;

                MenuObjectSettings.musicVolume = SaveManager.saveFile.musicVolume;
                MusicManager.SetVolume( MenuObjectSettings.musicVolume );

                MenuObjectSettings.sfxVolume = SaveManager.saveFile.sfxVolume;
                SoundManager.sfxVol = MenuObjectSettings.sfxVolume;

                MenuObjectSettings.voicesVolume = SaveManager.saveFile.voicesVolume;
                SoundManager.playerVol = MenuObjectSettings.voicesVolume;
            } else {
                // The forced start language is used only when no options have been saved yet.
                if ( forceStartLanguage != Language.none ) {
                    LocalizationDictionary.ChangeLanguage( forceStartLanguage );
                }
            }
        } else {
            if ( GameObject.Find( "_LevelManager" ) ) {
                SetPalette( GameObject.Find( "_LevelManager" ).GetComponent<LevelManager>().levelPalette );
            }

            paletteReady = true;
        }

        // Nine slots, matching the player-number range used by playersAlive and tiedPlayers.
        score = new int[9];
        playerStats = new PlayerStats[]{new PlayerStats(),new PlayerStats(),new PlayerStats(),new PlayerStats(),new PlayerStats(),new PlayerStats(),new PlayerStats(),new PlayerStats(),new PlayerStats()};

        SetPadCam( false );

        // Fills the colour buffer from the current random state; online clients rebuild it once
        // the seed is shared.
        GenerateColorBuffer();
    }
    
    // Update is called once per frame
    void Update() {

        // InputParser.Join and SaveManager.CheckSave run every frame, before pause handling.
        InputParser.Join(false );

        SaveManager.CheckSave();

        // Index of the player who pressed pause this frame, -1 when nobody did, or 99.
        var player = InputParser.GetPause( true );
        
        // While a pause window is open, jump and back presses move between the main pause window
        // and the back-confirm window. A 99 pauser is read through the player-agnostic input
        // overloads.
        if ( pauseInstance || pauseBackInstance ) {
            // return to normal pause window
            if ( pauseBackInstance ) {
                // Confirming on the back-confirm window resumes time, unblocks TimeOverride and
                // starts BackFrompause, which leaves the level.
                if ( whoPaused == 99 && InputParser.GetJumpDown( true ) || whoPaused != 99 && InputParser.GetJumpDown( whoPaused, true ) ) {
                    paused = false;
                    whoPaused = -1;
                    Destroy( pauseBackInstance );
                    InputParser.pause = false;
                    goingBackInMenu = true;
                    Time.timeScale = 1.0f;

                    TimeOverride timeOverride = FindObjectOfType<TimeOverride>();
                    if ( timeOverride ) {
                        timeOverride.blocked = false;
                    }

                    StartCoroutine( BackFrompause() );
                } else if ( whoPaused == 99 && InputParser.GetMenuBackDown( true ) || whoPaused != 99 && InputParser.GetMenuBackDown( whoPaused, true ) ) {
                    // Backing out of the confirm window restores the main pause window, scaled in
                    // the same way as at the first pause.
                    pauseInstance = Instantiate( pausePrefab, Camera.main.transform.position + Vector3.forward * 10, Quaternion.identity );
                    // The x and y scale follow the camera size divided by 13, while z stays
                    // unchanged; an orthographic size of 26 doubles the width and height, and a
                    // size of 13 leaves them as they are.
                    pauseInstance.transform.localScale = Vector3.Scale( pauseInstance.transform.localScale, ( Vector3.right + Vector3.up ) * ( Camera.main.orthographicSize / 13 ) + Vector3.forward );
                    Destroy( pauseBackInstance );
                }
            } else if ( !pauseBackInstance && ( whoPaused == 99 && InputParser.GetMenuBackDown( true ) || whoPaused != 99 && InputParser.GetMenuBackDown( whoPaused, true ) ) ) {
                // Backing out of the main pause window opens the back-confirm window in its place.
                pauseBackInstance = Instantiate( pauseBackPrefab, Camera.main.transform.position + Vector3.forward * 10, Quaternion.identity );

                pauseBackInstance.transform.localScale = Vector3.Scale( pauseBackInstance.transform.localScale, ( Vector3.right + Vector3.up ) * ( Camera.main.orthographicSize / 13 ) + Vector3.forward );
                Destroy( pauseInstance );
            }
            //Pause logic for challenge mode
            else if ( tempChallenge != null && ( tempChallenge.GetState() == ChallengeState.Resetting || tempChallenge.GetState() == ChallengeState.Running ) ) {
                // In a resetting or running challenge, jump on the pause window resumes play, then
                // kills every MovementController at its current position.
                if ( whoPaused == 99 && InputParser.GetJumpDown( true ) || whoPaused != 99 && InputParser.GetJumpDown( whoPaused, true ) ) {
                    tempChallenge.SetState( ChallengeState.Running );
                    paused = false;
                    whoPaused = -1;
                    Destroy( pauseInstance );
                    InputParser.pause = false;
                    goingBackInMenu = true;
                    Time.timeScale = 1.0f;

                    TimeOverride timeOverride = FindObjectOfType<TimeOverride>();
                    if ( timeOverride ) {
                        timeOverride.blocked = false;
                    }
                    foreach ( MovementController movementController in FindObjectsOfType<MovementController>() ) {
                        movementController.Kill( movementController.transform.position, 0f, false, false, false, false, false );
                    }
                }
            }
        }

        // Keeps the pause window 10 units in front of the camera as the camera moves.
        if ( Camera.main && pauseInstance ) {
            pauseInstance.transform.position = Camera.main.transform.position + Vector3.forward * 10;
        }

        // Pause toggling is allowed only in offline gameplay scenes with no level transition, no
        // Bowhemoth fade and no challenge in a state other than Running.
        if ( IsAGameRunning() && !NetworkManager.instance && LevelTransition.instance == null
            && ( BowhemothManager.bowhemothManager == null || !BowhemothManager.bowhemothManager.GetFading() )
            && ( ChallengeManager.instance == null || ChallengeManager.instance.GetState() == ChallengeState.Running ) ) {
            // pause detected
            if ( player != -1 ) {
                // Only the player who paused can unpause. Anyone can pause when nobody holds the
                // pause, and 99 always passes this check.
                if ( whoPaused == -1 || player == 99 || whoPaused == player ) {
                    // 99 skips the alive check, since it is not a valid player index.
                    if ( player == 99 || instance.playersAlive[player] ) {
                        // Toggling in either direction clears the controls overlays and the
                        // confirm window first.
                        if ( controlsInstance1 ) { Destroy( controlsInstance1 ); }
                        if ( controlsInstance2 ) { Destroy( controlsInstance2 ); }
                        if ( pauseBackInstance ) { Destroy( pauseBackInstance ); }
                        paused = !paused;

                        InputParser.pause = paused;

                        if ( paused ) {
                            //comienza a pausar
                            GameObject.Find( "_LevelManager" ).GetComponent<PowerupsController>().NoMoreTimeScale();
                            // The time scale and song are stored before the pause overwrites them,
                            // so unpausing can restore both.
                            prevTimescale = Time.timeScale;
                            prevSongName = MusicManager.GetWhatIsPlaying();
                            MusicManager.Play( "OptionsMenu", true, 0.0f, true );
                            pauseInstance = Instantiate( pausePrefab, Camera.main.transform.position + Vector3.forward * 10, Quaternion.identity );
                            pauseInstance.transform.localScale = Vector3.Scale( pauseInstance.transform.localScale, ( Vector3.right + Vector3.up ) * ( Camera.main.orthographicSize / 13 ) + Vector3.forward );
                            whoPaused = player;

                        } else {
                            GameObject.Find( "_LevelManager" ).GetComponent<PowerupsController>().BackToTimeScale();
                            MusicManager.Play( prevSongName, true, 0.0f, true );
                            Destroy( pauseInstance );
                            whoPaused = -1;
                        }

                        // Time stops entirely while paused. Unpausing brings back the saved scale
                        // rather than 1, so slow-motion effects resume where they were.
                        Time.timeScale = paused ? 0 : prevTimescale;

                        // TimeOverride is blocked while paused, to match Time.timeScale.
                        TimeOverride timeOverride = FindObjectOfType<TimeOverride>();
                        if ( timeOverride ) {
                            timeOverride.blocked = paused;
                        }
                    }
                }
            }
        }

        // Whenever the game is not paused, the pauser is cleared and any leftover overlays are
        // destroyed.
        if ( !paused ) {
            whoPaused = -1;
            if ( controlsInstance1 ) { Destroy( controlsInstance1 ); }
            if ( controlsInstance2 ) { Destroy( controlsInstance2 ); }
            if ( pauseBackInstance ) { Destroy( pauseBackInstance ); }
        }

        // Epic Online Services is ticked every frame, but only while it is enabled.
        if ( EOSManager.epicEnabled ) {
            EOSManager.UpdateTick();
        }
    }


    void FixedUpdate(){

    }

    void OnLevelWasLoaded( int level ) {
        UnityEngine.Debug.Log( "numCompleteAll: " + StatTracker.GetStat( "numCompleteAll" ) );

        // Custom input bindings are saved whenever scene 2 finishes loading.
        if ( Application.loadedLevel == 2 ) {
            CustomInput.Save();
        }

        // The Loading scene skips all of this, so a pass through it does not reset pause, palette
        // or music.
        if ( Application.loadedLevelName != "Loading" ) {
            // Make sure pallete is NOT ready
            paletteReady = false;

            // Ensure time's rollin'
            Time.timeScale = 1;

            if ( controlsInstance1 ) { Destroy( controlsInstance1 ); }
            if ( controlsInstance2 ) { Destroy( controlsInstance2 ); }
            if ( pauseBackInstance ) { Destroy( pauseBackInstance ); }

            paused = false;

            // Cached for Update's challenge pause logic; it is null when the scene has no
            // ChallengeManager.
            tempChallenge = FindObjectOfType<ChallengeManager>();

            if ( ( pauseInstance ) ) { Destroy( pauseInstance ); }

            InputParser.pause = false;

            // In RunTeam mode the ColourMaster prefab is spawned 8 units above the camera.
            if ( IsAGameRunning() && IsItCMaster() && colourMasterPrefab ) {
                Instantiate( colourMasterPrefab, Camera.main.transform.position + new Vector3( 0, 8, 1 ), Quaternion.identity );
            }

            if ( Application.loadedLevelName == "MenuPress" ) {
                spaceAdventure = false;
                InputParser.ClearPlayers();
                SetPadCam( false );
            } else if ( Application.loadedLevel == onlineMenuNumber ) {
                SetPadCam( true );
            } else if ( NetworkManager.instance ) {
                SetPadCam( false );
            }

            // Each MenuObject flagged comeBackHere is selected. Only when at least one exists are
            // all the other objects deselected, so no selection is lost if none is flagged.
            if ( goingBackInMenu ) {
                MenuObject[] currentObjects = FindObjectsOfType<MenuObject>();
                bool backHereFound = false;

                foreach ( MenuObject currentObject in currentObjects ) {
                    if ( currentObject.comeBackHere ) {
                        backHereFound = true;
                        currentObject.Select( null );
                    }
                }
                if ( backHereFound ) {
                    foreach ( MenuObject currentObject in currentObjects ) {
                        if ( !currentObject.comeBackHere ) {
                            currentObject.selected = false;
                        }
                    }
                }
            }

            // if "entering" menu
            if ( Application.loadedLevelName == "MenuPress" || Application.loadedLevel == onlineMenuNumber || Application.loadedLevel == gameSettingsNumber || Application.loadedLevel == 3 ) {
                // Entering any of these menus resets the run: palette, shuffle, powerups,
                // difficulty and menu settings. gameMode is zeroed only on MenuPress and the
                // online menu, so the settings screen and scene 3 keep the chosen mode.
                onlineGameNum = 0;
                goingBackInMenu = false;

                SetPalette( ColourPalette.standard );

                shufflePalettes = false;

                powerupPackage = PowerupPackageTypes.allPowerups;
                levelDifficulty = LevelDifficulty.fullRandom;

                MenuObjectSettings.RestartSettings();

                if ( Application.loadedLevel != gameSettingsNumber && Application.loadedLevel != 3 ) gameMode = 0;
            }
            if ( Application.loadedLevel == victoryScreenNumber ) {
                onlineGameNum = 0;
            }

            // Both controls overlays are created at (1000, 1000, -100), far from the play area,
            // and are destroyed again by pause handling or the next load.
            if ( controlsPrefabs != null && controlsPrefabs.Length > 1 ) {
                controlsInstance1 = Instantiate( controlsPrefabs[0], new Vector3( 1000, 1000, -100 ), Quaternion.identity );
                controlsInstance2 = Instantiate( controlsPrefabs[1], new Vector3( 1000, 1000, -100 ), Quaternion.identity );
            }

            // Shuffled palettes, costume testing, challenges and mode 5 take the palette of the
            // level's LevelManager. Otherwise colorSet keeps the colours it already had.
            if ( shufflePalettes || GetComponent<CostumesManager>().getTesting() || tempChallenge != null ||
                gameMode == 5 ) {
                if ( GameObject.Find( "_LevelManager" ) ) {
                    SetPalette( GameObject.Find( "_LevelManager" ).GetComponent<LevelManager>().levelPalette );
                }
            }

            paletteReady = true;

            // Menu music restarts only when it is not already playing, so moving between these
            // menus does not cut it off.
            if ( Application.loadedLevelName == "MenuPress" ||
                Application.loadedLevelName == "MenuCharacterSelect" ||
                Application.loadedLevel == onlineMenuNumber ) {
                if ( !MusicManager.GetIsPlaying( "MainMenuIntro" ) ) {
                    MusicManager.Play( "MainMenuIntro", true, 0.0f, false );
                }
                Resources.UnloadUnusedAssets();
            }
            else if ( Application.loadedLevelName == "MenuControllers" ) {
                MusicManager.Play( "OptionsMenu", true, 0.0f, false );
            }
            else if ( Application.loadedLevelName == "MenuOptions" ) {
                MusicManager.Play( "MainLoop", true, 0.0f, false );
            }
            else if ( Application.loadedLevelName == "MenuPressScore" ) {
                MusicManager.Play( "Victory", true, 0.0f, false );
                Resources.UnloadUnusedAssets();
            }
        }
    }

    /// <summary>
    /// Called per online level. Inside the random-level build range it counts levels, and once the
    /// count passes playListLength it forces a transition to the victory screen. Outside that range
    /// it resets the counter.
    /// </summary>
    public void OnlineControl() {
        if ( Application.loadedLevel >= randomRunEasyLow && Application.loadedLevel <= randomKothRangeHigh & playListLength > 0 ) {
            onlineGameNum++;

            if ( onlineGameNum > playListLength ) {
                CreateTransition( -7, victoryScreenNumber, "", false, 0.0);
            }
        } else {
            onlineGameNum = 0;
        }
    }

    /// <summary>
    /// The zero-second wait defers the transition to a later frame. A live challenge restarts
    /// through a plain transition, and anything else forces MenuPress.
    /// </summary>
    IEnumerator BackFrompause() {
        float nextWait = 0.0f;
        yield return new WaitForSeconds( nextWait );
        if ( tempChallenge != null && ( tempChallenge.GetState() == ChallengeState.Resetting || tempChallenge.GetState() == ChallengeState.Running ) ) {
            CreateTransition( -7, -1, "" );
        } else {
            CreateTransition( -7, -1, "MenuPress" );
        }
    }

    /// <summary>
    /// Replacing the playlist with one entry and zeroing levelCount makes the next GetNextLevel
    /// return that scene.
    /// </summary>
    public void BackToLogo() {
        levelCount = 0;
        playList = new int[] { 1 };
    }
    /// <summary>
    /// Same as BackToLogo with scene 2, and also sets the flag that restores the menu selection on
    /// the next load.
    /// </summary>
    public void BackToMenu() {
        levelCount = 0;
        playList = new int[] { 2 };

        GoingBackInMenus();
    }
    public void GoingBackInMenus() {
        goingBackInMenu = true;
    }

    public bool DidWeComeBackInMenus() {
        return goingBackInMenu;
    }
    /// <summary>
    /// A message of zero or one character is stored as an empty string.
    /// </summary>
    public void SetErrorMessage(string message) {
        if (message.Length > 1) {
            errorMessage = message;
        } else {
            errorMessage = "";
        }
    }
    public string GetErrorMessage() {
        return errorMessage;
    }
    public void GeneratePlayList(int levelNum) {

    }

    /// <summary>
    /// The result is an optional character-select slot (scene 3), then the requested entries with
    /// placeholders resolved, then an optional victory slot. A requested {5, -1, -3} with
    /// autoAddEnd gives {3, 5, random run, random arena, victoryScreenNumber}. A requested entry of
    /// -10 becomes the online menu scene, -1 a random run in the difficulty range, -2 a random KotH
    /// level and -3 a random arena level.
    /// </summary>
    public void GeneratePlayList(int[] newPlayList, bool repeatPlayList = false, bool repeatCharacters = false) {
        // Scores, stats and the cursor are reset before the list is built, so every new playlist
        // starts a fresh match.
        levelCount = 0;
        score = new int[9];
        foreach (PlayerStats ps in playerStats) {
            ps.Reset();
        }

        // An empty request without repeat produces a single-entry list holding 0.
        if (newPlayList.Length != 0 || repeatPlayList) {
            int[] thePlayList = new int[newPlayList.Length];

            // A repeat copies the saved list and keeps the old startScene.
            if (repeatPlayList && savedPlayList.Length != 0) {
                thePlayList = new int[savedPlayList.Length];

                for (int i = 0; i < savedPlayList.Length; i++) {
                    thePlayList[i] = savedPlayList[i];
                }

            } else {
                // A new request is saved for later repeats and records the scene it was launched
                // from.
                savedPlayList = new int[newPlayList.Length];
                for (int i = 0; i < newPlayList.Length; i++) {
                    thePlayList[i] = newPlayList[i];
                    savedPlayList[i] = newPlayList[i];
                }
                startScene = Application.loadedLevel;
            }

            playListLength = thePlayList.Length;
            lastLevel = thePlayList.Length;

            // repeatCharacters drops the character-select slot, shifting every entry down by one
            // index.
            int extraMinus = repeatCharacters ? -1 : 0;

            // With 3 requested levels this gives a length of 5, or 4 when repeatCharacters is set.
            if (autoAddEnd) {
                playList = new int[thePlayList.Length + 2 + extraMinus]; // plus 2 => Character Select & Then END
            } else {
                playList = new int[thePlayList.Length + 1 + extraMinus]; // plus 1 => Character Select
            }

            if (!repeatCharacters) {
                playList[0] = 3;
            }

            // Size of the repeat window. It is int.MaxValue when unlimited, which drives minLevel
            // to 0 so a pick is checked against every earlier slot.
            int numMaxLevels = CalculateRepeatAllowance();


            for (int i = 1; i < thePlayList.Length + 1; i++) {
                // Duplicates are looked for only from minLevel to just before the current slot.
                // With numMaxLevels 8 and slot 10, slots 3 to 9 are checked, so any 8 consecutive
                // picks are distinct.
                int minLevel = Mathf.Max(0, i + extraMinus - numMaxLevels + 1);

                int highValueLevel = i + extraMinus;

                // The online-menu marker is rewritten in the working copy before the range checks
                // below.
                if (thePlayList[i - 1] == -10) {
                    thePlayList[i - 1] = onlineMenuNumber;
                }

                // Any non-negative entry is a literal build index and is copied unchanged.
                if (thePlayList[i - 1] > -1) {
                    playList[highValueLevel] = thePlayList[i - 1];
                } else if (thePlayList[i - 1] == -1) {
                    // Full random spans easy-low to hard-high. Easy only lowers the top, and hard
                    // only raises the bottom.
                    int minrndrun = randomRunEasyLow;
                    int maxrndrun = randomRunHardHigh;
                    switch ( levelDifficulty ) {
                        case LevelDifficulty.easy:
                            maxrndrun = randomRunEasyHigh;
                            break;
                        case LevelDifficulty.medium:
                            minrndrun = randomRunMediumLow;
                            maxrndrun = randomRunMediumHigh;
                            break;
                        case LevelDifficulty.hard:
                            minrndrun = randomRunHardLow;
                            break;
                    }
                    // Rerolls until the pick is not locked.
                    do {
                        playList[highValueLevel] = UnityEngine.Random.Range( minrndrun, maxrndrun + 1 );
                    } while (IsLevelLocked(playList[highValueLevel]));
                    // On a match, j is set to minLevel - 1 so the loop's increment restarts the
                    // scan at minLevel, and the fresh pick is checked against every slot in the
                    // window again.
                    if (!allowRepeatedLevels) {
                        for (int j = minLevel; j < highValueLevel; j++) {
                            if (playList[highValueLevel] == playList[j]) {
                                j = minLevel - 1;
                                do {
                                    playList[highValueLevel] = UnityEngine.Random.Range( minrndrun, maxrndrun + 1 );
                                } while (IsLevelLocked(playList[highValueLevel]));
                            }
                        }
                    }
                } else if (thePlayList[i - 1] == -2) {
                    // KotH slots use the same reroll-and-rescan scheme over the KotH range.
                    do {
                        playList[highValueLevel] = UnityEngine.Random.Range(randomKothRangeLow, randomKothRangeHigh + 1);
                    } while (IsLevelLocked(playList[highValueLevel]));
                    if (!allowRepeatedLevels) {
                        for (int j = minLevel; j < highValueLevel; j++) {
                            if (playList[highValueLevel] == playList[j]) {
                                j = minLevel - 1;
                                do {
                                    playList[highValueLevel] = UnityEngine.Random.Range(randomKothRangeLow, randomKothRangeHigh + 1);
                                } while (IsLevelLocked(playList[highValueLevel]));
                            }
                        }
                    }
                } else if (thePlayList[i - 1] == -3) {
                    // Arena slots use the same scheme over the arena range.
                    do {
                        playList[highValueLevel] = UnityEngine.Random.Range(randomArenaRangeLow, randomArenaRangeHigh + 1);
                    } while (IsLevelLocked(playList[highValueLevel]));
                    if (!allowRepeatedLevels) {
                        for (int j = minLevel; j < highValueLevel; j++) {
                            if (playList[highValueLevel] == playList[j]) {
                                j = minLevel - 1;
                                do {
                                    playList[highValueLevel] = UnityEngine.Random.Range(randomArenaRangeLow, randomArenaRangeHigh + 1);
                                } while (IsLevelLocked(playList[highValueLevel]));
                            }
                        }
                    }
                }
            }

            if (autoAddEnd) {
                // This is the last index of the array allocated above.
                playList[thePlayList.Length + 1 + extraMinus] = victoryScreenNumber;
            }
        } else {
            playList = new int[1];
        }

        StartLoading();

        // Buffered, so clients that join later still receive the list and mode.
        if (NetworkManager.instance != null && PhotonNetwork.isMasterClient) {
            photonView.RPC("SyncPlayList", PhotonTargets.OthersBuffered, playList, gameMode);
        }
    }

    private void StartLoading() {

        // Resets the cursor only when the current scene is MenuWhitebox.
        if (levelCount != playList.Length && levelCount <= playList.Length) {
            if (Application.loadedLevelName == "MenuWhitebox") {
                levelCount = 0;
            }
        }
    }

    /// <summary>
    /// Counts the unlocked levels in the current mode's random range. With a range of 10 to 19 and
    /// two of them locked, the result is 8. The run range follows MenuObjectSettings.difficulty.
    /// </summary>
    private int CalculateRepeatAllowance() {
        int ret = int.MaxValue;

        if (limitRepeatedLevels) {
            int maxLev, minLev;

            // Every mode other than 2 and 3 uses the run range.
            switch (gameMode) {
                default:
                    maxLev = randomRunHardHigh;
                    minLev = randomRunEasyLow;
                    switch ( MenuObjectSettings.difficulty ) {
                        case LevelDifficulty.easy:
                            maxLev = randomRunEasyHigh;
                            break;
                        case LevelDifficulty.medium:
                            minLev = randomRunMediumLow;
                            maxLev = randomRunMediumHigh;
                            break;
                        case LevelDifficulty.hard:
                            minLev = randomRunHardLow;
                            break;
                    }
                    break;
                case 2: // KOTH
                    maxLev = randomKothRangeHigh;
                    minLev = randomKothRangeLow;
                    break;
                case 3: // ARENA
                    maxLev = randomArenaRangeHigh;
                    minLev = randomArenaRangeLow;
                    break;
            }

            ret = maxLev - minLev + 1;

            for (int i = minLev; i < maxLev + 1; i++) {
                if (IsLevelLocked(i)) ret--;
            }
        }
        return ret;
    }

    /// <summary>
    /// A level counts as locked only offline, with a locked list assigned and the spaceAdventure
    /// DLC missing.
    /// </summary>
    private bool IsLevelLocked(int levelNum) {
        if (!NetworkManager.instance && lockedLevelsSpace != null && !UnlockTracker.dlcs.Contains(DownloadableContent.spaceAdventure)) {
            for (int i = 0; i < lockedLevelsSpace.Length; i++) {
                if (lockedLevelsSpace[i] == levelNum) {
                    return true;
                }
            }
        }
        return false;
    }


    public void LoadNextLevel() {

    }

    /// <summary>
    /// Decides the next scene in this order: online stat sync, tie scan, an extra arena level on a
    /// tie, an extra run on an even team score, the next playlist entry, and finally the next build
    /// index.
    /// </summary>
    public int GetNextLevel() {
        if (NetworkManager.instance) {
            SendStats();
        }

        int bestScore = 0;
        thereIsATie = false;
        // Tie flags are cleared on every call, so isItTie and getTiedPlayer reflect only the
        // latest check.
        for (int i = 0; i < 9; i++) {
            tiedPlayers[i] = false;
        }

        // Check if this was a game where there might be a tie
        if (levelCount == lastLevel && levelCount > 1 && gameObject.GetComponent<PlayerSpawner>().PlayersNum() > 1 
            && gameMode > 0 && gameMode < 4 ) {

            // Finds the top score and marks every player holding it. Scores {2, 5, 5, 0, ...}
            // leave players 1 and 2 marked and set thereIsATie, while a later higher score clears
            // the flags of all earlier players.
            for (int i = 0; i < 9; i++) {
                if (score[i] > bestScore) {
                    bestScore = score[i];
                    thereIsATie = false;
                    for (int j = 0; j < i; j++) {
                        tiedPlayers[j] = false;
                    }
                    tiedPlayers[i] = true;
                } else if (score[i] == bestScore) {
                    thereIsATie = true;
                    tiedPlayers[i] = true;
                }
            }
        }

        // If there is a tie, we do another level of the Arena
        if (thereIsATie && !NetworkManager.instance) {
            // The extra arena level does not advance levelCount, so the same check runs again
            // after it is played.
            return UnityEngine.Random.Range(randomArenaRangeLow, randomArenaRangeHigh + 1);
        }

        // In RunTeam, the local player is compared against the sum of everyone else's score, and a
        // draw adds another random run.
        if (gameMode == (int)gameModes.RunTeam && levelCount == lastLevel && levelCount > 1) {
            int totalScoreEnemies = 0;
            // A gamepad value of -1 is treated as player 0.
            int localPlayerNum = InputParser.GetGamePad() == -1 ? 0 : InputParser.GetGamePad();
            for (int i = 0; i < 9; i++) {
                if (i != localPlayerNum) {
                    totalScoreEnemies += getScore(i);
                }
            }

            if (totalScoreEnemies == getScore(localPlayerNum)) {
                int minrndrun = randomRunEasyLow;
                int maxrndrun = randomRunHardHigh;
                switch ( levelDifficulty ) {
                    case LevelDifficulty.easy:
                        maxrndrun = randomRunEasyHigh;
                        break;
                    case LevelDifficulty.medium:
                        minrndrun = randomRunMediumLow;
                        maxrndrun = randomRunMediumHigh;
                        break;
                    case LevelDifficulty.hard:
                        minrndrun = randomRunHardLow;
                        break;
                }
                return UnityEngine.Random.Range( minrndrun, maxrndrun + 1 );
            }
        }

        UnityEngine.Debug.Log(scenesBeforeRun);

        // The normal path: with levelCount at 0, this returns playList[0] and leaves levelCount at
        // 1.
        if (levelCount < playList.Length) {
            levelCount++;
            return playList[levelCount - 1];
        }


        // Once the list is used up, the next build index is returned while one exists. From any
        // scene other than the victory screen, the client disconnects from the network first and 4
        // is returned instead.
        if (Application.loadedLevel + 1 <= Application.levelCount - 1) {
            UnityEngine.Debug.Log("We were about to break " + Application.loadedLevel);

            if (Application.loadedLevel != victoryScreenNumber && Application.loadedLevel != Application.levelCount - 1) {
                if (NetworkManager.instance != null) {
                    NetworkManager.instance.Disconnect();
                }

                return 4;
            }
            return Application.loadedLevel + 1;
        }
        // Returned when the current scene is already the last build index.
        return 0;
    }

    /// <summary>
    /// Front picks read the shared buffer online and draw uniformly offline. Back picks also avoid
    /// repeating the previous colour and, offline, force a colour that has gone unpicked too long.
    /// </summary>
    private int randColor(bool isBack = false, int uniqueID = -1) {
        if (!isBack) {
            if (NetworkManager.instance) {
                // Incrementing before reading means the first online pick is colorBuffer[1].
                nextBuffer++;
                UnityEngine.Debug.Log( "returning colour " + nextBuffer + ": " + colorBuffer[nextBuffer % colorBuffer.Length] );
                return colorBuffer[nextBuffer % colorBuffer.Length];
            }

            return UnityEngine.Random.Range(0, colorSet.Length);
        }

        if (NetworkManager.instance) {
            nextBufferBack++;

            int result = colorBuffer[nextBufferBack % colorBuffer.Length];
            // Shifts a repeat to the next colour, so with a result of 3, lastColor of 3 and four
            // colours, the pick becomes 0.
            if (result == lastColor) {
                result = (result + 1) % colorSet.Length;
            }
            lastColor = result;

            return result;
        }
        // Draws until the colour differs from the previous pick.
        int color = lastColor;
        while (color == lastColor) {
            color = UnityEngine.Random.Range(0, colorSet.Length);
        }

        // Two passes force a starved colour, with the stricter second pass winning. Counts {7, 2,
        // 6, 0} give 2 after the first pass and 0 after the second.
        for (int i = 0; i < 4; i++) {
            if (aColorsLastTime[i] > 5) {
                color = i;
            }
        }

        for (int i = 0; i < 4; i++) {
            if (aColorsLastTime[i] > 6) {
                color = i;
            }
        }

        // Every other colour's counter ages by one and the chosen colour's counter resets to 0.
        for (int i = 0; i < 4; i++) {
            if (i != color) {
                aColorsLastTime[i]++;
            }
        }

        aColorsLastTime[color] = 0;

        lastColor = color;
        return color;
    }

    /// <summary>
    /// Offline, this is the same starvation-aware pick as randColor's back branch; online it defers
    /// to a front pick from the buffer.
    /// </summary>
    private int randBackColor() {
        if (NetworkManager.instance) {
            return randColor();
        }
        int color = lastColor;
        while (color == lastColor) {
            color = UnityEngine.Random.Range(0, colorSet.Length);
        }


        for (int i = 0; i < 4; i++) {
            if (aColorsLastTime[i] > 5) {
                color = i;
            }
        }

        for (int i = 0; i < 4; i++) {
            if (aColorsLastTime[i] > 6) {
                color = i;
            }
        }

        for (int i = 0; i < 4; i++) {
            if (i != color) {
                aColorsLastTime[i]++;
            }
        }

        aColorsLastTime[color] = 0;



        lastColor = color;
        return color;
    }

    /// <summary>
    /// Both cursors restart at 0, so all clients that seed identically read the same colours in the
    /// same order.
    /// </summary>
    private void GenerateColorBuffer() {
        nextBuffer = 0;
        nextBufferBack = 0;
        colorBuffer[0] = UnityEngine.Random.Range(0, 4);

        for (int i = 1; i < colorBuffer.Length; i++) {
            colorBuffer[i] = UnityEngine.Random.Range(0, 4);
            // A draw equal to its neighbour is bumped by one, modulo 4: a previous 3 and a draw of
            // 3 give 0.
            if (colorBuffer[i] == colorBuffer[i - 1]) {
                colorBuffer[i] = (colorBuffer[i] + 1) % 4;
            }
        }
    }

    /// <summary>
    /// Copies the first four colours of the palette selected by the enum's integer value; colorSet
    /// is left unchanged when no palettes are assigned.
    /// </summary>
    public void SetPalette(ColourPalette newPalette) {
        #region colorSwitcher
        if (colourPalettes.Length != 0) {
            for (int i = 0; i < 4; i++) {

                colorSet[i] = colourPalettes[(int)newPalette].colours[i];
            }
        }
        #endregion
    }

    /// <summary>
    /// Seeds from Photon's shared clock and sends the seed to the other clients. Both sides rebuild
    /// the colour buffer afterwards, so their colour sequences match.
    /// </summary>
    public void SetRandomSeed() {
        UnityEngine.Random.seed = (int)PhotonNetwork.time;
        photonView.RPC("SyncRandomSeed", PhotonTargets.Others, UnityEngine.Random.seed);
        FPSDisplay.counter = UnityEngine.Random.seed;
        GenerateColorBuffer();
    }

    [PunRPC]
    void SyncRandomSeed(int newSeed) {
        UnityEngine.Random.seed = newSeed;

        FPSDisplay.counter = UnityEngine.Random.seed;

        GenerateColorBuffer();
    }

    [PunRPC]
    public void SendGameMode() {
        photonView.RPC("SetGameMode", PhotonTargets.Others, gameMode);
    }

    [PunRPC]
    void SetGameMode(int newGameMode) {
        gameMode = newGameMode;
        if (NetworkManager.instance) {
            NetworkManager.instance.myGameMode = gameMode;
        }
    }

    /// <summary>
    /// Performs the same resets as entering a menu, and also unblocks input, clears spaceAdventure
    /// and always zeroes gameMode.
    /// </summary>
    public void RestartAllVariables() {
        Time.timeScale = 1;

        if (controlsInstance1) { Destroy(controlsInstance1); }
        if (controlsInstance2) { Destroy(controlsInstance2); }
        if (pauseBackInstance) { Destroy(pauseBackInstance); }
        paused = false;
        if (pauseInstance) { Destroy(pauseInstance); }

        InputParser.pause = false;
        CustomInput.blockInputs = false;

        spaceAdventure = false;

        onlineGameNum = 0;
        goingBackInMenu = false;


        SetPalette(ColourPalette.standard);

        shufflePalettes = false;

        powerupPackage = PowerupPackageTypes.allPowerups;
        levelDifficulty = LevelDifficulty.fullRandom;

        MenuObjectSettings.RestartSettings();

        gameMode = 0;

        if (!MusicManager.GetIsPlaying("MainMenuIntro")) {
            MusicManager.Play("MainMenuIntro", true, 0.0f, false);
        }

        Resources.UnloadUnusedAssets();
    }

    [PunRPC]
    public void CreateTransition(int playerNumber = -7, int nextLevel = -1, string forceLevel = "", bool isRemote = false, double syncTime = 0) {
        UnityEngine.Debug.Log( "Trying to create a transition. currentLevel:" + Application.loadedLevel + " nextLevel: " + nextLevel );

        // Logs the full call stack so the caller that triggered each transition can be traced.
        StackTrace stackTrace = new StackTrace();
        UnityEngine.Debug.Log( "Transition called from: " + stackTrace.ToString() );

        if ( NetworkManager.instance == null || PhotonNetwork.isMasterClient || isRemote) {
    		var transitionObject = Instantiate(transition, Vector3.right * -200, Quaternion.identity).GetComponentInChildren( typeof( LevelTransition ) ) as LevelTransition;
            transitionObject.playerNumber = playerNumber;
    		transitionObject.nextLevel = nextLevel;
    		transitionObject.forceLevel = forceLevel;
            transitionObject.remoteCall = isRemote;
            transitionObject.syncTime = syncTime;
        }
    }

    [PunRPC]
    void SyncPlayList(int[] newPlayList, int newGameMode) {
        if (newPlayList == null) {
            return;
        }

        score = new int[9];
        foreach (PlayerStats ps in playerStats) {
            ps.Reset();
        }

        playList = newPlayList;
        playListLength = playList.Length - 1;
        gameMode = newGameMode;
        levelCount = 0;
        startScene = Application.loadedLevel;
    }

    [PunRPC]
    public void GetAPowerup(int playerNum, int selectedPowerupNum, int randomNumber) {
        GameObject powerups = GameObject.Find("_LevelManager");
        if (powerups) {
            PowerupsController powerupsController = powerups.GetComponent<PowerupsController>();
            if (powerupsController) {
                powerupsController.GetAPowerup(playerNum, (PowerupTypes)selectedPowerupNum, 0, false, randomNumber);
            }
        }
    }

    [PunRPC]
    public void SyncKotH(string timeText, int playerOnHill, float playerOnHillTimer) {
        if (PhotonNetwork.isMasterClient) {
            photonView.RPC("SyncKotH", PhotonTargets.OthersBuffered, timeText, playerOnHill, playerOnHillTimer);
        } else {

            KingOfTheHill hill = FindObjectOfType<KingOfTheHill>();

            if ( hill != null ) {
                hill.UpdateHill( timeText, playerOnHill, playerOnHillTimer );
            }
        }
    }

    /// <summary>
    /// Packs fifteen counters in a fixed order that GetStats unpacks by index, and sends only the
    /// players this client controls.
    /// </summary>
    public void SendStats() {
        for (int i = 0; i < 9; i++) {
            int[] theStats = {
                playerStats[i].numJump,
                playerStats[i].numPunch,
                playerStats[i].numPunchLanded,
                playerStats[i].numPunchLandedTaunt,
                playerStats[i].numStunned,
                playerStats[i].numStunnedTaunt,
                playerStats[i].numTaunt,
                playerStats[i].numTauntPlatform,
                playerStats[i].numDeath,
                playerStats[i].numDeathLava,
                playerStats[i].numPowerup,
                playerStats[i].numSuperPunch,
                playerStats[i].numSuperPunchHit,
                playerStats[i].runDist,
                playerStats[i].timeAlive
            };

            if (NetworkManager.playersIControl[i]) {
                photonView.RPC("GetStats", PhotonTargets.Others, i, theStats);
            }
        }
    }

    [PunRPC]
    public void GetStats(int number, int[] newStats) {
        if (playerStats == null || number < 0 || number >= playerStats.Length || newStats == null || newStats.Length < 15) {
            return;
        }

        playerStats[number].numJump = newStats[0];
        playerStats[number].numPunch = newStats[1];
        playerStats[number].numPunchLanded = newStats[2];
        playerStats[number].numPunchLandedTaunt = newStats[3];
        playerStats[number].numStunned = newStats[4];
        playerStats[number].numStunnedTaunt = newStats[5];
        playerStats[number].numTaunt = newStats[6];
        playerStats[number].numTauntPlatform = newStats[7];
        playerStats[number].numDeath = newStats[8];
        playerStats[number].numDeathLava = newStats[9];
        playerStats[number].numPowerup = newStats[10];
        playerStats[number].numSuperPunch = newStats[11];
        playerStats[number].numSuperPunchHit = newStats[12];
        playerStats[number].runDist = newStats[13];
        playerStats[number].timeAlive = newStats[14];
    }
    #region inlines
    public int getCurrColor() {
        return 0;
    }

    public int getNextColor() {
        return 0;
    }

    public float getBackPos() {
        return 0;
    }

    /// <summary>
    /// Forwards to randColor's front pick.
    /// </summary>
    public int getRandColor(int uniqueID = -1) {
        return randColor(false, uniqueID);
    }

    public int getRandBackColor() {
        return randColor(true);
    }

    /// <summary>
    /// Passing shuffle, the default, reads the live colorSet; any other palette is read directly
    /// from its definition.
    /// </summary>
    public Color getColor(int colorCode, ColourPalette specificPalette = ColourPalette.shuffle) {
        if (specificPalette != ColourPalette.shuffle) {
            return colourPalettes[(int)specificPalette].colours[colorCode];
        }

        return colorSet[colorCode];
    }

    public bool IsPaletteReady() {
        return paletteReady;
    }

    public void removeOldBack() {
        return;
    }

    [PunRPC]
    public void updateScore(int playerNum, int points = 1, bool remote = false) {
        if (PhotonNetwork.isMasterClient || remote) {
            // -1 is credited to player 0.
            if (playerNum == -1) {
                playerNum = 0;
            }
            if (score == null || playerNum < 0 || playerNum >= score.Length) {
                return;
            }
            score[playerNum] += points;

            if (NetworkManager.instance && PhotonNetwork.isMasterClient) {
                photonView.RPC("updateScore", PhotonTargets.Others, playerNum, points, true);
            }
        }
    }

    public void checkRemainingPlayers() {
    }

    /// <summary>
    /// Returns -1 when there is no score array or the index lies past its end.
    /// </summary>
    public int getScore(int playerNum) {
        if (score == null) {
            return -1;
        }
        if (score.Length <= playerNum) {
            return -1;
        }
        return score[playerNum];
    }

    public void setMinPlayers(int num) {
        minPlayers = num;
    }

    public void setMaxPlayers(int num) {
        maxPlayers = num;
    }

    public int getMinPlayers() {
        return minPlayers;
    }

    public int getMaxPlayers() {
        return maxPlayers;
    }



    public bool isItTie() {
        return thereIsATie;
    }

    public bool getTiedPlayer(int playerNum) {
        return tiedPlayers[playerNum];
    }

    public int getStartScene() {
        return startScene;
    }

    public bool IsItRun() {

        return gameMode == 1;
    }

    public bool IsItKoth() {
        return gameMode == 2;
    }

    public bool IsItArena() {
        return gameMode == 3;
    }

    public bool IsItCMaster() {
        return gameMode == (int)gameModes.RunTeam;
    }

    /// <summary>
    /// With a character-select slot and 3 levels, handing out the third level leaves levelCount at
    /// 4, and 4 - 1 equals lastLevel (3), so this is true while that level is played.
    /// </summary>
    public bool IsItTheLastLevel() {
        return levelCount - 1 == lastLevel && levelCount > 2;
    }
    /// <summary>
    /// Decided purely by the scene name: any name containing Menu, Anim or Loading is not a game.
    /// </summary>
    public bool IsAGameRunning() {
        return !Application.loadedLevelName.Contains("Menu")
            && !Application.loadedLevelName.Contains("Anim")
            && !Application.loadedLevelName.Contains("Loading");
    }
    #endregion

    /// <summary>
    /// True only on the surviving singleton.
    /// </summary>
    public bool AreYouReady() {
        return instance == this;
    }
    #region logger
    public void PrintStats() {
        return;
    }

    #endregion
    /// <summary>
    /// Uses the same gate as Update's pause toggle, but without reading input. It sets neither
    /// whoPaused nor InputParser.pause.
    /// </summary>
    public void ForcePause() {
        if (LevelTransition.instance == null && (BowhemothManager.bowhemothManager == null || !BowhemothManager.bowhemothManager.GetFading())
            && (ChallengeManager.instance == null || ChallengeManager.instance.GetState() == ChallengeState.Running)
            && IsAGameRunning() && !NetworkManager.instance && !paused) {
            paused = true;

            //comienza a pausar
            GameObject.Find("_LevelManager").GetComponent<PowerupsController>().NoMoreTimeScale();


            prevTimescale = Time.timeScale;
            prevSongName = MusicManager.GetWhatIsPlaying();
            MusicManager.Play("OptionsMenu", true, 0.0f, true);
            pauseInstance = Instantiate(pausePrefab,
                Camera.main.transform.position + Vector3.forward * 10, Quaternion.identity);
            pauseInstance.transform.localScale = Vector3.Scale(pauseInstance.transform.localScale,
                (Vector3.right + Vector3.up) * (Camera.main.orthographicSize / 13) + Vector3.forward);

            Time.timeScale = 0;

            TimeOverride timeOverride = FindObjectOfType<TimeOverride>();
            if (timeOverride)
            {
                timeOverride.blocked = true;
            }
        }
    }

    /// <summary>
    /// The reverse of ForcePause. It runs only when paused and restores the saved time scale and
    /// song.
    /// </summary>
    public void ForceUnpause() {
        if (LevelTransition.instance == null && (BowhemothManager.bowhemothManager == null || !BowhemothManager.bowhemothManager.GetFading())
            && (ChallengeManager.instance == null || ChallengeManager.instance.GetState() == ChallengeState.Running)
            && IsAGameRunning() && !NetworkManager.instance && paused) {
            paused = false;

            GameObject.Find("_LevelManager").GetComponent<PowerupsController>().BackToTimeScale();
            MusicManager.Play(prevSongName, true, 0.0f, true);
            Destroy(pauseInstance);
            Time.timeScale = prevTimescale;

            TimeOverride timeOverride = FindObjectOfType<TimeOverride>();
            if (timeOverride)
            {
                timeOverride.blocked = false;
            }
        }
    }

    public static bool GetPadCam() {
        return padCamEnabled;
    }

    public static void SetPadCam(bool enabled) {
        padCamEnabled = enabled;
    }

    private void OnApplicationQuit() {
    }

    /// <summary>
    /// Fifteen per-player counters, all zeroed on construction and by Reset; their order matches
    /// the array used by SendStats and GetStats.
    /// </summary>
    public class PlayerStats {
        public int numJump;
        public int numPunch;
        public int numPunchLanded;
        public int numPunchLandedTaunt;
        public int numStunned;
        public int numStunnedTaunt;
        public int numTaunt;
        public int numTauntPlatform;
        public int numDeath;
        public int numDeathLava;
        public int numPowerup;
        public int numSuperPunch;
        public int numSuperPunchHit;
        public int runDist;
        public int timeAlive;

        public PlayerStats() {
            Reset();
        }

        public void Reset() {
            numJump = 0;
            numPunch = 0;
            numPunchLanded = 0;
            numPunchLandedTaunt = 0;
            numStunned = 0;
            numStunnedTaunt = 0;
            numTaunt = 0;
            numTauntPlatform = 0;
            numDeath = 0;
            numDeathLava = 0;
            numPowerup = 0;
            numSuperPunch = 0;
            numSuperPunchHit = 0;
            runDist = 0;
            timeAlive = 0;
        }

        /// <summary>
        /// Declared with new, so it hides object.ToString instead of overriding it, and a call
        /// through an object reference uses the default text.
        /// </summary>
        public new string ToString() {
            return "NumJump: " + numJump + ", NumPunch: " + numPunch + ", NumDeath: " + numDeath + ", RunDist: " + runDist + ", TimeAlive: " + timeAlive;
        }
    }
} //EOF
