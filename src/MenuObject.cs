/*
 * A menu entry that, while it is the selected entry, reads menu input each frame and either
 * activates itself, passes selection to a neighbouring entry, or scrolls the camera. Selection
 * lives in the static currSelected plus each instance's selected flag: Jump calls the target's
 * Select and then OnDeselect on the old entry. Shared static timers and first-press flags give one
 * move per press, then repeated moves while a direction is held, throttled by cooldownTimer.
 * Subclasses add behaviour through the empty virtual hooks, such as Activate, AtStart, AtUpdate
 * and the direction callbacks.
 */
using UnityEngine;

public class MenuObject : MonoBehaviour
{
    public bool onTouchSelect = true;
    public bool onTouchActivate = true;
    public float cameraSpeedMultiplier = 1;
    /// <summary>
    /// Neighbour targets for navigation; a null target, or one without a MenuObject, makes Jump do
    /// nothing.
    /// </summary>
    public GameObject left, right, up, down, back, next, nextIfOnlyOneController, start, startIfOnlyOneController, afterXSeconds;
    public float XSeconds;
    /// <summary>
    /// When set, Jump goes here instead of its requested target if forceStartLanguage is Japanese.
    /// </summary>
    public GameObject toThisInstedIfJapan;
    public GameObject transition;
    public bool selected, extraordinaryCircumstances;
    /// <summary>
    /// Jump refuses to select this entry when the value is 2 or more and fewer controllers are
    /// connected; values below 2 never block.
    /// </summary>
    public int withAmountOfControllers;
    public bool onlyByMaster;
    /// <summary>
    /// When true, next and back are read only from the player slots marked in whoCanActivate; Start
    /// seeds all nine slots with this flag.
    /// </summary>
    public bool limitedPlayers;
    /// <summary>
    /// While positive, the renderer stays hidden and all input handling is skipped; counted down
    /// only while selected, and the field itself is consumed.
    /// </summary>
    public float startDelay;
    public float loadDelay;
    public float transitionDelay;
    /// <summary>
    /// Seconds of selection before activateAutomatically fires; counted down only while selected.
    /// </summary>
    public float autoDelay;
    public bool blinking;
    public bool fadingInAndOut;
    public bool activateWithMenuNext;
    public bool activateWithMenuBack;
    public bool activateWithStart;
    public bool activateWithTouchscreen;
    /// <summary>
    /// Suppresses the immediate first-press jump, so a direction moves only after being held past
    /// pressedLongEnough.
    /// </summary>
    public bool dontAccountForPress;
    public bool activateInColourmasterOnly;
    public bool activateAutomatically;
    /// <summary>
    /// A non-zero value makes Select snap the main camera here; Vector3.zero means no camera
    /// change.
    /// </summary>
    public Vector3 cameraPos;
    /// <summary>
    /// Equal left and right limits disable MoveCamera entirely.
    /// </summary>
    public float cameraMoveLeftLimit;
    public float cameraMoveRightLimit;
    public bool comeBackHere;
    public MenuObject activateAfterMe;
    /// <summary>
    /// When positive, staying selected longer than this many seconds calls BackToLogo and starts a
    /// transition.
    /// </summary>
    public float restartGameAfter;
    public Language setLanguage;
    /// <summary>
    /// When non-empty, next is followed only once UnlockTracker reports this item unlocked.
    /// </summary>
    public string galleryItem = "";
    public float gallerySize = 0.5f;
    public string galleryDescription = "";
    /// <summary>
    /// Written to the object named InstructionsText on Select when longer than one character.
    /// </summary>
    public string galleryInstructions = "";
    public float galleryZoom;
    public string[] galleryGameName;
    public AudioSource playWhileSelected;
    public bool isPlayingVoices;
    public bool checkAllowOnline;
    /// <summary>
    /// Settings actions run when next is followed; the quality and control reset flags also run on
    /// activation.
    /// </summary>
    public bool dELETESAVEDATA, applyQualitySettings, restoreQualitySettings, resetDefaultAllControls, resetDefaultControls;

    [Header("Epic Games Store Objects")]
    public bool enableEpicLogin = false;
    public MenuObject epicLoginInProgress;
    public MenuObject epicLoginComplete;

    /// <summary>
    /// Set by TransitionFunction so a transition is created once; cleared on level load, by
    /// UnTrigger, or one second after activation.
    /// </summary>
    protected bool triggered;
    protected Renderer myRenderer;
    protected Animator animator;
    protected GameManager gameManager;
    protected Vector3 cameraTarget;
    /// <summary>
    /// Seconds until the renderer toggles; it stays visible for 1 second and hidden for 0.5.
    /// </summary>
    protected float blinkTimer = 1.5f;
    protected bool fading = true;
    /// <summary>
    /// Set by Select; Update snaps the camera to cameraTarget until it matches, unless manual
    /// scrolling has set movingCameraActivated.
    /// </summary>
    protected bool movingCameraStart;
    protected bool movingCameraActivated;
    protected bool transitionStart;
    /// <summary>
    /// Set by Jump and cleared at the start of each Update, so after a jump no further direction
    /// handling runs in that frame.
    /// </summary>
    protected bool alreadyMoved;
    protected float normalCooldown = .1f;
    protected float fastCooldown = .1f;
    protected float pressedLongEnough = .75f;
    /// <summary>
    /// One flag per player slot 0 to 8; AllowToActivate indexes it directly.
    /// </summary>
    protected bool[] whoCanActivate = new bool[9];

    [Space(10)]
    public bool activated, blocked;

    /// <summary>
    /// Static so the current entry and held-direction timing survive selection moving between
    /// entries; a held direction therefore keeps auto-repeating across entries.
    /// </summary>
    protected static MenuObject currSelected;
    protected static float timePressingDown, timePressingUp, timePressingLeft, timePressingRight, previousHorizontal, previousVertical;
    protected static bool firstDown, firstUp, firstLeft, firstRight;
    protected static float cooldownTimer;

    protected float timeSelected;
    protected float activatedTime;
    protected float galleryTime;
    protected bool forcedNext;
    protected LocalizedText galleryInstructionsText;
    protected bool careAboutHover;
    /// <summary>
    /// Input is handled only when this matches the current controller count; after a change, one
    /// frame is skipped while it is refreshed.
    /// </summary>
    int connectedControllers = 0;

    void Start()
    {
        myRenderer = GetComponent<Renderer>();
        animator = GetComponent<Animator>();

        // Hidden until startDelay runs out in Update.
        if (startDelay > 0)
        {
            myRenderer.enabled = false;
            if (animator)
                animator.enabled = false;
        }

        gameManager = GameManager.instance;
        // Hover selection is used only when this object has a Collider and the main camera has
        // ClickCheck.
        careAboutHover = GetComponent<Collider>() != null && Camera.main.GetComponent<ClickCheck>() != null;

        for (int i = 0; i < 9; ++i)
            whoCanActivate[i] = limitedPlayers;

        // The instructions target is looked up once here; Select writes to it later.
        if (galleryInstructions.Length > 1)
            galleryInstructionsText = GameObject.Find("InstructionsText").GetComponent<LocalizedText>();

        // An entry marked selected in the scene becomes the shared current selection.
        if (selected)
            currSelected = this;

        // Same alpha ping-pong as in Update, applied once at start.
        if (fadingInAndOut && fading && GetComponent<TextMesh>() != null)
        {
            GetComponent<TextMesh>().color -= new Color(0, 0, 0, Time.deltaTime);
            if (GetComponent<TextMesh>().color.a <= 0)
                fading = false;
        }

        if (fadingInAndOut && !fading && GetComponent<TextMesh>() != null)
        {
            GetComponent<TextMesh>().color += new Color(0, 0, 0, Time.deltaTime);
            if (GetComponent<TextMesh>().color.a >= 1)
                fading = true;
        }

        if (fadingInAndOut && fading && GetComponent<SpriteRenderer>() != null)
        {
            GetComponent<SpriteRenderer>().color -= new Color(0, 0, 0, Time.deltaTime);
            if (GetComponent<SpriteRenderer>().color.a <= 0)
                fading = false;
        }

        if (fadingInAndOut && !fading && GetComponent<SpriteRenderer>() != null)
        {
            GetComponent<SpriteRenderer>().color += new Color(0, 0, 0, Time.deltaTime);
            if (GetComponent<SpriteRenderer>().color.a >= 1)
                fading = true;
        }

        // Runs after base setup so subclasses can use the renderer, animator and gameManager.
        AtStart();
    }

    /// <summary>
    /// Unity calls this after a scene load; clearing triggered lets a new transition fire.
    /// </summary>
    void OnLevelWasLoaded()
    {
        triggered = false;

        if (selected)
            currSelected = this;
    }

    public void UnTrigger()
    {
        triggered = false;
    }

    /// <summary>
    /// Order each frame: timers, restart check, activation timeout, looping audio, camera snap,
    /// then either startDelay countdown or input handling with blink and fade, and finally
    /// AtUpdate.
    /// </summary>
    void Update()
    {
        if (selected)
            timeSelected += Time.deltaTime;
        else
            timeSelected = 0;

        // Counts down to zero and calls AnimaticEnd once when it expires.
        if (galleryTime > 0)
        {
            galleryTime -= Time.deltaTime;
            if (galleryTime <= 0)
            {
                AnimaticEnd();
                galleryTime = 0;
            }
        }

        if (restartGameAfter > 0 && restartGameAfter < timeSelected)
        {
            gameManager.BackToLogo();
            transitionStart = true;
        }

        // Activation locks for one second, then clears itself along with triggered so the entry
        // can activate again.
        if (activated)
        {
            activatedTime += Time.deltaTime;
            if (activatedTime > 1)
            {
                activated = false;
                triggered = false;
            }
        }
        else
            activatedTime = 0;

        if (selected && playWhileSelected)
        {
            if (!playWhileSelected.isPlaying)
                playWhileSelected.Play();

            // Volume is refreshed every frame, so volume setting changes apply while playing.
            playWhileSelected.volume = isPlayingVoices ? SoundManager.playerVol: SoundManager.sfxVol;
        }
        else if (!selected && playWhileSelected && playWhileSelected.isPlaying)
            playWhileSelected.Stop();

        if (selected && movingCameraStart && !movingCameraActivated)
        {
            if (cameraTarget == Camera.main.transform.position)
                movingCameraStart = false;
            else
                Camera.main.transform.position = cameraTarget;
        }

        alreadyMoved = false;

        // While startDelay is positive, the input, blink and fade branch below is skipped.
        if (startDelay > 0 && selected)
        {
            startDelay -= Time.deltaTime;

            if (startDelay <= 0)
            {
                myRenderer.enabled = true;
                if (animator)
                    animator.enabled = true;
            }
        }

        else
        {
            // Because activated clears after one second, an automatically activating entry that
            // stays selected fires again about once per second.
            if (selected && autoDelay > 0)
                autoDelay -= Time.deltaTime;

            else if (selected && activateAutomatically && !activated && !blocked)
            { 
                activated = true;
                PreActivate();
            }

            // Set by the restart path; TransitionFunction's triggered guard stops repeated
            // transitions.
            if (transitionStart)
                TransitionFunction();

            if (triggered)
            {
                loadDelay -= Time.deltaTime;
            }

            // Input is read only after 0.1 seconds of selection, so the press that selected this
            // entry is not read again; onlyByMaster limits it to the Photon master client.
            if (selected && timeSelected > .1f && (!onlyByMaster || PhotonNetwork.isMasterClient) && connectedControllers == InputParser.ControllerCount())
            {
                if (cooldownTimer > 0)
                    cooldownTimer -= Time.deltaTime;

                bool nextDown = false, backDown = false, rightAllPre = false, leftAllPre = false, upAllPre = false, downAllPre = false, touchPre = false;

                if (!CustomInput.blockInputs)
                {
                    // With limited players, the Return key counts as next for any allowed slot.
                    if (limitedPlayers)
                    {
                        for (int i = 0; i < 9; ++i)
                        {
                            if (whoCanActivate[i])
                            {
                                if (InputParser.GetMenuNextDown(i) || Input.GetKeyDown(KeyCode.Return))
                                    nextDown = true;
                                if (InputParser.GetMenuBackDown(i))
                                    backDown = true;
                            }
                        }
                    }
                    else
                    {
                        if (InputParser.GetMenuNextDown())
                            nextDown = true;
                        if (InputParser.GetMenuBackDown())
                            backDown = true;
                    }

                    // Axes count as pressed beyond 0.5; for example a horizontal value of -0.7
                    // sets leftAllPre.
                    if (InputParser.GetHorizontal() < -.5f)
                        leftAllPre = true;
                    if (InputParser.GetHorizontal() > .5f)
                        rightAllPre = true;
                    if (InputParser.GetVertical() < -.5f)
                        downAllPre = true;
                    if (InputParser.GetVertical() > .5f)
                        upAllPre = true;
                    // A touch counts only when a ray from the touch position along +z hits this
                    // object's own collider.
                    if (InputParser.GetTouching() && GetComponent<Collider>() != null)
                    {
                        RaycastHit hit;
                        if (Physics.Raycast(InputParser.GetTouchPos(), Vector3.forward, out hit))
                        {
                            if (hit.collider.gameObject == gameObject)
                                touchPre = true;
                        }
                    }
                }

                // On release, hold timing resets; if last frame pushed this way and a neighbour
                // exists, a short cooldown stops an immediate new move.
                if (!rightAllPre || alreadyMoved)
                {
                    timePressingRight = 0;
                    firstRight = false;

                    if (right != null && previousHorizontal > .5f)
                        cooldownTimer = normalCooldown;
                }

                if (!leftAllPre || alreadyMoved)
                {
                    timePressingLeft = 0;
                    firstLeft = false;

                    if (left != null && previousHorizontal < -.5f)
                        cooldownTimer = normalCooldown;
                }

                if (!upAllPre || alreadyMoved)
                {
                    timePressingUp = 0;
                    firstUp = false;

                    if (up != null && previousVertical > .5f)
                        cooldownTimer = normalCooldown;
                }

                if (!downAllPre || alreadyMoved)
                {
                    timePressingDown = 0;
                    firstDown = false;

                    if (down != null && previousVertical < -.5f)
                        cooldownTimer = normalCooldown;
                }

                bool clickedNext = false;

                // Activation needs the cooldown spent and next, back or touch, each enabled by its
                // own flag; touch can be limited to colour-master mode.
                if (cooldownTimer <= 0 &&
                    ((activateWithMenuNext && nextDown) ||
                    (activateWithMenuBack && backDown) ||
                    (activateWithTouchscreen && touchPre && (!activateInColourmasterOnly || gameManager.IsItCMaster()))))
                {
                    clickedNext = true;
                    if (applyQualitySettings)
                        QualityControl.ApplySettings();

                    if (restoreQualitySettings)
                        QualityControl.RestoreSettings();

                    if (resetDefaultControls)
                        CustomInput.ResetToDefault(MenuObjectSettings.controlsPlayer);

                    if (resetDefaultAllControls)
                        CustomInput.ResetToDefault();
                }

                if (cooldownTimer <= 0)
                {
                    // The activated flag stops a repeat until it clears one second later.
                    if (cooldownTimer <= 0 && !activated && !blocked && clickedNext)
                    {
                        SoundManager.Play("GUI/MenuSelect");
                        activated = true;
                        PreActivate();
                    }
                }

                if (cooldownTimer <= 0)
                {
                    // Next uses any player's input regardless of limitedPlayers, or a pending
                    // NextByForce request.
                    if (InputParser.GetMenuNextDown() || forcedNext)
                    {
                        if (next != null)
                        {
                            if (galleryItem == "" || UnlockTracker.GetUnlocked(galleryItem))
                            {
                                forcedNext = false;
                                clickedNext = true;

                                // Data wipe: restore quality, clear achievements, save data, stats
                                // and challenge statics, then apply quality settings again.
                                if (dELETESAVEDATA == true)
                                {
                                    QualityControl.RestoreSettings();
                                    GameManager.instance.GetComponent<AchievementViewer>().ClearAll();
                                    SaveManager.ClearData();
                                    StatTracker.ResetStats();
                                    ChallengeMenu.ClearStatics();
                                    QualityControl.ApplySettings();
                                }

                                if (applyQualitySettings)
                                    QualityControl.ApplySettings();

                                if (restoreQualitySettings)
                                    QualityControl.RestoreSettings();

                                if (enableEpicLogin)
                                {
                                    EOSManager.EnableEpicServices(true, epicLoginInProgress, epicLoginComplete);
                                }

                                // With fewer than two controllers, the alternative target is used
                                // when one is set.
                                if (InputParser.ControllerCount() < 2 && nextIfOnlyOneController != null)
                                    Jump(nextIfOnlyOneController, directions.forward);
                                else
                                    Jump(next, directions.forward);
                            }
                        }
                    }
                }

                // Directions are handled only when nothing activated or advanced this frame;
                // priority is right, left, up, down, back, then gallery.
                if (!clickedNext)
                {
                    if (rightAllPre && !alreadyMoved)
                    {
                        RightHold();
                        timePressingRight += Time.deltaTime;

                        // The first press jumps at once and calls the hook; after
                        // pressedLongEnough, for example at 0.8 seconds of holding, it jumps every
                        // fastCooldown.
                        if (cooldownTimer <= 0 && !firstRight && !dontAccountForPress)
                        {
                            Jump(right, directions.right);
                            firstRight = true;
                            Right();
                        }

                        if (cooldownTimer <= 0 && timePressingRight > pressedLongEnough)
                        {
                            cooldownTimer = fastCooldown;

                            Jump(right, directions.right);
                        }
                    }

                    else if (leftAllPre && !alreadyMoved)
                    {
                        LeftHold();
                        timePressingLeft += Time.deltaTime;

                        if (cooldownTimer <= 0 && !firstLeft && !dontAccountForPress)
                        {
                            Jump(left, directions.left);
                            firstLeft = true;
                            Left();
                        }

                        if (cooldownTimer <= 0 && timePressingLeft > pressedLongEnough)
                        {
                            cooldownTimer = fastCooldown;

                            Jump(left, directions.left);
                        }
                    }

                    else if (upAllPre && !alreadyMoved)
                    {
                        UpHold();
                        timePressingUp += Time.deltaTime;

                        if (cooldownTimer <= 0 && !firstUp && !dontAccountForPress)
                        {
                            Jump(up, directions.up);
                            firstUp = true;
                            Up();
                        }

                        if (cooldownTimer <= 0 && timePressingUp > pressedLongEnough)
                        {
                            cooldownTimer = fastCooldown;
                            Jump(up, directions.up);
                        }
                    }

                    else if (downAllPre && !alreadyMoved)
                    {
                        DownHold();
                        timePressingDown += Time.deltaTime;

                        if (cooldownTimer <= 0 && !firstDown && !dontAccountForPress)
                        {
                            Jump(down, directions.down);
                            firstDown = true;
                            Down();
                        }

                        if (cooldownTimer <= 0 && timePressingDown > pressedLongEnough)
                        {
                            cooldownTimer = fastCooldown;
                            Jump(down, directions.down);
                        }
                    }

                    else if (cooldownTimer <= 0 && InputParser.GetMenuBackDown() && back != null && !NetworkManager.instance)
                    {
                        Debug.Log("Back");
                        Jump(back, directions.back);
                    }

                    else if (gameObject.GetComponent<MenuObjectGallery>() && cooldownTimer <= 0)
                    {
                        if ((nextDown || forcedNext) | backDown)
                        {
                            forcedNext = false;

                            if (backDown)
                                Back();
                            else
                                Next();
                        }
                    }
                }

                // Stored for next frame's release check above.
                previousHorizontal = InputParser.GetHorizontal();
                previousVertical = InputParser.GetVertical();

                // XSeconds defaults to 0, so with afterXSeconds set the jump happens as soon as
                // the 0.1-second input gate opens.
                if (timeSelected > XSeconds && afterXSeconds != null)
                {
                    timeSelected = 0;
                    Jump(afterXSeconds, directions.forward);
                }

                // Held left or right also scrolls the camera, in addition to any jump.
                if (leftAllPre)
                    MoveCamera(true);
                if (rightAllPre)
                    MoveCamera(false);
            }
            else
                connectedControllers = InputParser.ControllerCount();

            if (blinking)
            {
                if (blinkTimer <= 0)
                {
                    myRenderer.enabled = !myRenderer.enabled;
                    blinkTimer = myRenderer.enabled ? 1f : .5f;
                }

                else
                    blinkTimer -= Time.deltaTime;
            }

            // Alpha falls or rises by deltaTime, so each fade direction takes about one second;
            // TextMesh and SpriteRenderer share the fading flag.
            if (fadingInAndOut && fading && GetComponent<TextMesh>() != null)
            {
                GetComponent<TextMesh>().color -= new Color(0, 0, 0, Time.deltaTime);
                if (GetComponent<TextMesh>().color.a <= 0)
                    fading = false;
            }

            if (fadingInAndOut && !fading && GetComponent<TextMesh>() != null)
            {
                GetComponent<TextMesh>().color += new Color(0, 0, 0, Time.deltaTime);
                if (GetComponent<TextMesh>().color.a >= 1)
                    fading = true;
            }

            if (fadingInAndOut && fading && GetComponent<SpriteRenderer>() != null)
            {
                GetComponent<SpriteRenderer>().color -= new Color(0, 0, 0, Time.deltaTime);
                if (GetComponent<SpriteRenderer>().color.a <= 0)
                    fading = false;
            }

            if (fadingInAndOut && !fading && GetComponent<SpriteRenderer>() != null)
            {
                GetComponent<SpriteRenderer>().color += new Color(0, 0, 0, Time.deltaTime);
                if (GetComponent<SpriteRenderer>().color.a >= 1)
                    fading = true;
            }
        }

        AtUpdate();
    }

    /// <summary>
    /// Scrolls the main camera at 30 units per second within the limits; ignored while a Select
    /// snap is pending, and it cancels that snap.
    /// </summary>
    public void MoveCamera(bool left)
    {
        if (!movingCameraStart)
        {
            if (left && cameraMoveLeftLimit - cameraMoveRightLimit != 0 && Camera.main.transform.position.x > cameraMoveLeftLimit)
            {
                movingCameraActivated = true;
                Camera.main.transform.position += Vector3.left * 30 * Time.deltaTime;
            }
            if (!left && cameraMoveLeftLimit - cameraMoveRightLimit != 0 && Camera.main.transform.position.x < cameraMoveRightLimit)
            {
                movingCameraActivated = true;
                Camera.main.transform.position += Vector3.right * 30 * Time.deltaTime;
            }
        }
    }

    public static MenuObject GetCurrSelected()
    {
        return currSelected;
    }

    /// <summary>
    /// Starts a level transition once per trigger; a nextLevel of -1 keeps the transition's own
    /// default.
    /// </summary>
    protected void TransitionFunction(int nextLevel = -1)
    {
        if (!triggered)
        {
            triggered = true;

            if (GetComponent<MenuObjectNetwork>())
            {
                // The network path clears transitionStart and sets up the instantiated prefab
                // directly; the other path leaves that to gameManager.
                transitionStart = false;

                LevelTransition levelTransition = (LevelTransition)Instantiate(transition, Vector3.right * -100, Quaternion.identity).GetComponentInChildren(typeof(LevelTransition));

                if (nextLevel != -1)
                    levelTransition.nextLevel = nextLevel;

                levelTransition.playerNumber = -7;
                levelTransition.remoteCall = true;
            }

            else
                gameManager.CreateTransition(GetComponent<MenuObjectRunbow>() && GetComponent<MenuObjectRunbow>().hasGMP ? -3 : -7, nextLevel, "", true, 0);
        }
    }

    /// <summary>
    /// Moves selection to jumpTo's MenuObject, applies setLanguage, plays a sound for the direction
    /// and calls OnDeselect here; an active transition blocks every jump.
    /// </summary>
    public void Jump(GameObject jumpTo, directions direction = directions.forward)
    {
        GameObject nextJumpTo = jumpTo;
        if (toThisInstedIfJapan && GameManager.instance.forceStartLanguage == Language.Japanese)
            nextJumpTo = toThisInstedIfJapan;

        if (nextJumpTo && nextJumpTo.GetComponent<MenuObject>() && !transitionStart)
        {
            // For example, withAmountOfControllers 3 with 2 controllers refuses the jump.
            if (nextJumpTo.GetComponent<MenuObject>().withAmountOfControllers < 2 || InputParser.ControllerCount() >= nextJumpTo.GetComponent<MenuObject>().withAmountOfControllers)
            {
                if (setLanguage != Language.none)
                    LocalizationDictionary.ChangeLanguage(setLanguage);

                // Cleared before Select so the target becomes the only selected entry.
                alreadyMoved = true;
                selected = false;
                nextJumpTo.GetComponent<MenuObject>().Select(this);

                switch (direction)
                {
                    case directions.forward:
                        SoundManager.Play("GUI/MenuSelect", false, 1f, false);
                        break;
                    case directions.up:
                        SoundManager.PlayMenuScroll(3);
                        break;
                    case directions.down:
                        SoundManager.PlayMenuScroll(0);
                        break;
                    case directions.left:
                        SoundManager.PlayMenuScroll(2);
                        break;
                    case directions.right:
                        SoundManager.PlayMenuScroll(1);
                        break;
                    case directions.back:
                        SoundManager.Play("GUI/MenuDeselect", false, 1f, false);
                        break;
                }


                OnDeselect();
            }
        }
    }

    /// <summary>
    /// Mouse hover selects this entry through the current selection's Jump, so sounds and
    /// OnDeselect still run; with nothing else selected, Select is called without a caller.
    /// </summary>
    void OnMouseEnter()
    {
        if (ClickCheck.clickCooldown <= 0 && careAboutHover && !ClickCheck.instance.Stopped())
        {
            if (!onlyByMaster || PhotonNetwork.isMasterClient)
            {
                if (!selected && onTouchSelect)
                {
                    if (GetCurrSelected() != null && GetCurrSelected() != this)
                    {
                        GetCurrSelected().Jump(gameObject, directions.left);
                    }
                    else
                        Select();
                }
            }
        }
    }

    /// <summary>
    /// Clears the previous entry's flag, resets timeSelected, which restarts the 0.1-second input
    /// gate, and arms the camera snap.
    /// </summary>
    public void Select(MenuObject caller = null)
    {
        if (currSelected != null && currSelected != this && currSelected.selected)
            currSelected.selected = false;

        currSelected = this;
        selected = true;
        activated = false;
        timeSelected = 0;

        if (cameraPos != Vector3.zero)
        {
            movingCameraStart = true;
            movingCameraActivated = false;
            cameraTarget = cameraPos;
        }

        // OnSelect runs only when another entry handed selection over.
        if (caller)
        {
            OnSelect(caller);
        }

        if (galleryInstructions.Length > 1)
        {
            galleryInstructionsText.Write(galleryInstructions, false, Language.none);
        }
    }

    /// <summary>
    /// who must be 0 to 8.
    /// </summary>
    public void AllowToActivate(int who, bool allow)
    {
        whoCanActivate[who] = allow;
    }

    /// <summary>
    /// Bypasses the activated and blocked checks, keeping only the cooldown and master-client
    /// checks.
    /// </summary>
    public void ActivateByForce()
    {
        if (cooldownTimer <= 0)
        {
            if (!onlyByMaster || PhotonNetwork.isMasterClient)
                PreActivate();
        }
    }

    /// <summary>
    /// Consumed by the next or gallery path on a later Update while this entry is selected.
    /// </summary>
    public void NextByForce()
    {
        if (cooldownTimer <= 0)
        {
            forcedNext = true;
        }
    }

    /// <summary>
    /// Calls only the direction hook; selection does not move.
    /// </summary>
    public void ForceDirection(directions whatDirection)
    {
        Debug.Log("ForceDirection");

        switch (whatDirection)
        {
            case directions.left:
                Left();
                break;
            case directions.right:
                Right();
                break;
            case directions.up:
                Up();
                break;
            case directions.down:
                Down();
                break;
        }
    }

    public void ForceJump(directions direction, GameObject newTarget = null)
    {
        // Without a neighbour the target stays this object, so Jump reselects this entry and still
        // calls OnDeselect.
        GameObject jumpTarget = gameObject;
        if (newTarget)
            jumpTarget = newTarget;
        else
        {
            if (direction == directions.up && up != null)
                jumpTarget = up;
            if (direction == directions.down && down != null)
                jumpTarget = down;
            if (direction == directions.left && left != null)
                jumpTarget = left;
            if (direction == directions.right && right != null)
                jumpTarget = right;
        }

        Jump(jumpTarget, direction);
    }

    /// <summary>
    /// The only entry point to Activate from input, auto activation and ActivateByForce.
    /// </summary>
    protected void PreActivate()
    {
        Activate();
    }

    /// <summary>
    /// Hooks for subclasses; the base versions do nothing.
    /// </summary>
    protected virtual void Activate()
    {

    }

    protected virtual void OnSelect(MenuObject caller)
    {

    }

    protected virtual void OnDeselect()
    {

    }

    protected virtual void Left()
    {

    }

    protected virtual void LeftHold()
    {
            
    }

    protected virtual void Right()
    {

    }

    protected virtual void RightHold()
    {

    }

    protected virtual void Up()
    {

    }

    protected virtual void UpHold()
    {
            
    }

    protected virtual void Down()
    {

    }

    protected virtual void DownHold()
    {
            
    }

    protected virtual void Next()
    {
            
    }

    protected virtual void Back()
    {
            
    }

    protected virtual void AnimaticEnd()
    {

    }

    protected virtual void AtStart()
    {

    }

    protected virtual void AtUpdate()
    {

    }
}
