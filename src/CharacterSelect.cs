/*
 * Runs one player's slot on a networked character-select screen as a per-frame state machine:
 * inactive, then a controller animation, then character, colour and costume choice, then ready.
 * Input is read only when this client owns the slot. Colour and character changes are not applied
 * here; they are sent as requests to the master client's CostumesManager. The answer comes back
 * through AppearanceApproved, and waitingForACostume blocks further requests until it arrives.
 * State, colour and costume reach other clients through OnPhotonSerializeView and a few RPCs.
 * CheckOwnership must run first, because ownershipChecked gates both input and remote updates.
 */
using UnityEngine;

public class CharacterSelect : MonoBehaviour {

    /// <summary>
    /// A value of -1 means the slot holds no colour. Backing out and the inactive timeout reset it
    /// to -1, and the ready and menu moves require it to be set.
    /// </summary>
    public int currentColour = -1;
    public int playerNum;
    public int currentCostume;
    public int savedColour;
    public int savedCostume;
    /// <summary>
    /// This is separate from cooldownTimer and is reset to 0.5 seconds when the slot activates.
    /// Ready presses need it to have run out, so the press that activated the slot cannot also mark
    /// it ready.
    /// </summary>
    float stateCooldownTimer = 0.5f;

    /// <summary>
    /// Base delay in seconds between accepted inputs. SetCooldown doubles it when a NetworkManager
    /// exists.
    /// </summary>
    public float countdownTime;
    /// <summary>
    /// How long the controller state lasts. Activation sets cooldownTimer from this value, and the
    /// state ends when that timer reaches zero.
    /// </summary>
    public float controllerAnimationTime;
    public CharacterSelectStates state;
    public TextMesh nameText;
    public ControllerAppearance[] controllerAppearance;
    public GameObject animatedController;
    public GameObject readySign;
    /// <summary>
    /// True when this client controls the slot. CheckOwnership sets it, and every input branch in
    /// Update requires it.
    /// </summary>
    public bool owned;
    public PhotonView photonView;

    /// <summary>
    /// Holds the colour as it was at the end of the previous Update. A difference from
    /// currentColour sets changeName. It is also written to the network stream.
    /// </summary>
    int prevColour = -1;
    /// <summary>
    /// Whichever of hueSprite or valSprite SwitchSprite last enabled.
    /// </summary>
    MeshRenderer currentSprite;
    MeshRenderer hueSprite;
    MeshRenderer valSprite;
    CostumesManager costumesManager;
    PhotonView costumesManagerPhotonView;
    GameManager gameManager;
    /// <summary>
    /// Counts down in Update and is clamped at zero. Most inputs require it to equal exactly 0.
    /// </summary>
    float cooldownTimer;
    float timeWithColor;
    int prevCostume;
    SkeletonAnimation skeletonAnimation;
    /// <summary>
    /// The index passed to InputParser. It starts as playerNum, and CheckOwnership replaces it with
    /// this client's local player ordinal.
    /// </summary>
    int controllerNum;
    float pressingBackTime;
    bool changeName;
    bool ownershipChecked;
    /// <summary>
    /// Seconds this slot has been missing from NetworkManager.playersInGame. After more than 2
    /// seconds, Update resets the slot.
    /// </summary>
    float emptyTimer;
    /// <summary>
    /// Set when a request goes to the master and cleared by AppearanceApproved. While it is set,
    /// character and colour moves and most ready presses are ignored, and AskAgain may resend the
    /// request.
    /// </summary>
    bool waitingForACostume;
    /// <summary>
    /// These four fields mirror the arguments of the last RequestColor call so that AskAgain can
    /// repeat it exactly.
    /// </summary>
    int rememberColour;
    int rememberCostume;
    bool rememberBackwards;
    bool rememberCharacter;

    // Use this for initialization
    void Start() {
        // Until CheckOwnership runs, the slot reads input from the controller whose index equals
        // its slot number.
        controllerNum = playerNum;
        photonView = PhotonView.Get(this);

        // Finds the hue and val sprites by GameObject name and hides every mesh renderer and
        // skeleton animation. Only objects whose names start with TextPrefab stay visible, so the
        // slot starts blank.
        MeshRenderer[] spriteRenderers = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer spriteRend in spriteRenderers) {
            if (spriteRend.gameObject.name == "SpriteVal") {
                valSprite = spriteRend;
            } else if (spriteRend.gameObject.name == "SpriteHue") {
                hueSprite = spriteRend;
            }
            spriteRend.enabled = false;
            if (spriteRend.gameObject.name.StartsWith("TextPrefab")) {
                spriteRend.enabled = true;
            }
            if (spriteRend.GetComponent<SkeletonAnimation>()) {
                spriteRend.GetComponent<SkeletonAnimation>().enabled = false;
            }
        }

        costumesManager = GameManager.instance.GetComponent<CostumesManager>();
        costumesManagerPhotonView = PhotonView.Get(costumesManager);
        gameManager = GameManager.instance;
        // The default colour index equals the slot index, so slot 2 starts with colour 2.
        currentColour = playerNum;
        // When returning to the menus with this slot having played last time, the slot restores
        // its colour and costume, goes straight to characterSelect and redresses the sprite.
        if (gameManager.DidWeComeBackInMenus() && costumesManager.GetPlayingLastTime(playerNum)) {
            currentColour = costumesManager.GetColorNum(playerNum);
            currentCostume = costumesManager.GetCostumeNum(playerNum);
            state = CharacterSelectStates.characterSelect;
            SwitchSprite(costumesManager.GetCostume(playerNum).femaleSkeleton);
            currentSprite.GetComponent<AnimationSetter>().DressUpAll(costumesManager.GetCostume(playerNum), false);

        } else {
            // Only the master registers the starting colour and a not-ready flag. The RPCs target
            // the master, which here is this client.
            if (PhotonNetwork.isMasterClient) {
                SwitchSprite(false);
                currentSprite.enabled = false;
                costumesManagerPhotonView.RPC("SetColor", PhotonTargets.MasterClient, playerNum, currentColour, false);
                costumesManagerPhotonView.RPC("SetReadyPlayers", PhotonTargets.MasterClient, playerNum, false);
            }
        }

        // A GetGamePad result of -1 falls back to 0. In RunTeam mode the matching slot is made
        // ready at once with colour index 9, and its ready sign is restyled and moved up 0.7
        // units.
        var gp = InputParser.GetGamePad() == -1 ? 0 : InputParser.GetGamePad();
        if (playerNum == gp && gameManager.gameMode == (int)gameModes.RunTeam) {
            currentColour = playerNum;
            costumesManager.SetColor(playerNum, 9, true);
            costumesManager.SetReadyPlayers(playerNum, true);
            state = CharacterSelectStates.ready;
            var tm = readySign.GetComponent<TextMesh>();
            tm.anchor = TextAnchor.UpperCenter;
            tm.color = Color.black;
            tm.fontSize = 40;
            readySign.GetComponent<LocalizedText>().Write("colourmaster is ready");
            readySign.transform.position += Vector3.up * 0.7f;
        }
    }

    /// <summary>
    /// Writes five values and reads them back in the same order: state, colour, costume, previous
    /// colour and previous costume. Both sides must keep this order.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
            stream.SendNext(state);
            stream.SendNext(currentColour);
            stream.SendNext(currentCostume);
            stream.SendNext(prevColour);
            stream.SendNext(prevCostume);
        } else {
            var recState = (CharacterSelectStates)stream.ReceiveNext();
            // A received state is accepted only on a slot this client does not own, only after
            // ownership is known, and never when it is inactive. Each client therefore decides for
            // itself when a slot goes inactive.
            if (ownershipChecked && !owned && recState != CharacterSelectStates.inactive) {
                state = recState;
            }

            currentColour = (int)stream.ReceiveNext();
            currentCostume = (int)stream.ReceiveNext();
            prevColour = (int)stream.ReceiveNext();
            prevCostume = (int)stream.ReceiveNext();
            
            // Once costumes are initialised, the remote slot is retinted with the colour the
            // CostumesManager holds for it and redressed. overrideTimer is true only when neither
            // the previous nor the current costume is a character.
            if (skeletonAnimation && costumesManager && costumesManager.Initialized()) {
                bool overrideTimer = !costumesManager.costumes[prevCostume].character && !costumesManager.costumes[currentCostume].character;
                Color col = costumesManager.GetColor(playerNum);
                skeletonAnimation.skeleton.R = col.r;
                skeletonAnimation.skeleton.G = col.g;
                skeletonAnimation.skeleton.B = col.b;
                skeletonAnimation.skeleton.A = col.a;
                SwitchSprite(costumesManager.costumes[currentCostume].femaleSkeleton);
                currentSprite.GetComponent<AnimationSetter>().DressUpAll(costumesManager.costumes[currentCostume], overrideTimer);
            }
        }
    }

    public void CheckOwnership() {
        // In offline mode every slot counts as owned.
        owned = NetworkManager.slotsIControl[playerNum] || PhotonNetwork.offlineMode;

        if ( owned && NetworkManager.instance ) {
            if ( !photonView ) {
                photonView = PhotonView.Get( this );
            }

            // Taking ownership of the PhotonView makes this client the writer of the serialized
            // state.
            if ( photonView.ownerId != NetworkManager.instance.getID() ) {
                photonView.TransferOwnership( NetworkManager.instance.getID() );
            }

            // get how many players this means to the user (i.e. the first, second, etc) Used in controls
            int gamePadNum = 0;
            // For example, if this client controls slots 0 and 2, slot 2 counts one controlled
            // slot below it and gets controllerNum 1.
            for ( int i = 0; i < playerNum; ++i ) {
                if ( NetworkManager.slotsIControl[ i ] ) {
                    ++gamePadNum;
                }
            }

            controllerNum = gamePadNum;
        }
        // This is set even for slots that are not owned, so from now on they accept remote states
        // and RPCs.
        ownershipChecked = true;
    }

    // Update is called once per frame
    void Update() {
        // When the network reports nobody in this slot for more than 2 seconds, the slot frees its
        // colour, hides its sprite and goes inactive. The return skips all other work for as long
        // as the player is missing.
        if ( ownershipChecked && NetworkManager.instance && !NetworkManager.playersInGame[ playerNum ] && state != CharacterSelectStates.inactive ) {
            emptyTimer += Time.deltaTime;

            if ( emptyTimer > 2f ) {
                state = CharacterSelectStates.inactive;

                // A non-character costume is collapsed before freeing: costume 1 for a
                // femaleSkeleton costume, 0 otherwise. The same mapping is used by the back-out
                // branches.
                if ( !costumesManager.costumes[currentCostume].character ) {
                    currentCostume = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;
                }

                // This path calls FreeColor directly rather than through an RPC to the master.
                costumesManager.FreeColor( currentColour, currentCostume, playerNum );
                SetCooldown( countdownTime );

                if ( currentSprite ) {
                    currentSprite.enabled = false;
                }

                currentColour = -1;
                foreach ( ColoredObject co in GetComponentsInChildren<ColoredObject>() ) {
                    co.GoWhite();
                }

                waitingForACostume = false;
            }
            return;
        } else {
            emptyTimer = 0f;
        }

        // The timer decays and is clamped to 0, so the exact == 0 checks below become true once it
        // has run out.
        if ( cooldownTimer > 0 ) {
            cooldownTimer -= Time.deltaTime;
        }
        if ( cooldownTimer < 0 ) {
            cooldownTimer = 0;
        }

        if ( stateCooldownTimer > 0f ) {
            stateCooldownTimer -= Time.deltaTime;
        }

        timeWithColor += Time.deltaTime;
        switch (state) {
            case CharacterSelectStates.inactive:
                // Both sprites and their animations are forced off on every inactive frame.
                hueSprite.enabled = false;
                hueSprite.GetComponent<SkeletonAnimation>().enabled = false;
                valSprite.enabled = false;
                valSprite.GetComponent<SkeletonAnimation>().enabled = false;
                if ( ownershipChecked && owned && costumesManager.Initialized() ) {
                    // With a NetworkManager present, an owned slot activates without a button
                    // press; otherwise it needs MenuNext. In both cases fewer slots must be in
                    // selection than the maximum player count.
                    if ( InputParser.GetMenuNextDown( controllerNum ) || NetworkManager.instance ) {
                        if ( costumesManager.InSelection() < gameManager.getMaxPlayers() ) {
                            state = CharacterSelectStates.controller;
                            SoundManager.Play("GUI/MenuSelect");
                            stateCooldownTimer = 0.5f;
                            SetCooldown( controllerAnimationTime );
                            // ShowFirstTime runs locally and is buffered for other clients, so
                            // players who join later also see the sprite appear.
                            ShowFirstTime();
                            if ( PhotonNetwork.connected ) {
                                photonView.RPC( "ShowFirstTime", PhotonTargets.OthersBuffered );
                            }
                            waitingForACostume = true;
                            // Asks the master for colour 0 and costume 0. The reply arrives in
                            // AppearanceApproved, which clears waitingForACostume.
                            RequestColor( 0, 0, false, false );

                            for ( int i = 0; i < controllerAppearance.Length; i++ ) {
                                controllerAppearance[ i ].Initialize( InputParser.GetPlayerType( controllerNum ), InputParser.GetPlayerChannel( controllerNum ) );
                            }

                            foreach ( SpriteRenderer spriteRender in animatedController.GetComponentsInChildren<SpriteRenderer>() ) {
                                spriteRender.enabled = true;
                            }

                            animatedController.GetComponent<ControllerAppearance>().Initialize( InputParser.GetPlayerType( controllerNum ), InputParser.GetPlayerChannel( controllerNum ) );
                            animatedController.GetComponentInChildren<Animator>().SetBool("Animate", true);
                            foreach ( ColoredObject co in GetComponentsInChildren<ColoredObject>() ) {
                                co.GoColor();
                            }

                        }
                    }
                }
                break;

            case CharacterSelectStates.controller:
                // The controller state ends when the cooldown set from controllerAnimationTime has
                // run out.
                if ( cooldownTimer == 0 ) {
                    animatedController.GetComponentInChildren<Animator>().SetBool("Animate", false);
                    state = CharacterSelectStates.characterSelect;
                }
                break;

            case CharacterSelectStates.characterSelect:
                // prevC becomes the requested costume; heldCostume keeps the costume held now so
                // the host can free it.
                int prevC = currentCostume;
                int heldCostume = currentCostume;
                // changeHue is passed as the character argument of RequestColor. It is false for a
                // skeleton swap and true for a step to another costume index.
                bool changeHue = true;
                // An owned slot reinitialises its controller icons and hides the animated
                // controller on every frame it spends here.
                if (owned) {
                    for (int i = 0; i < controllerAppearance.Length; i++) {
                        controllerAppearance[i].Initialize(InputParser.GetPlayerType(controllerNum), InputParser.GetPlayerChannel(controllerNum));
                    }
                    foreach (SpriteRenderer spriteRender in animatedController.GetComponentsInChildren<SpriteRenderer>()) {
                        spriteRender.enabled = false;
                    }
                }
                // Ready needs a colour, both cooldowns expired and no pending request.
                if ( owned && InputParser.GetMenuNextDown( controllerNum ) && currentColour != -1 && cooldownTimer == 0f && stateCooldownTimer <= 0f && !waitingForACostume ) {
                    CharacterReady();
                }
                // Backing out to inactive is offered only when there is no NetworkManager. Online,
                // an owned slot never returns to inactive by input.
                if ( owned && !NetworkManager.instance && InputParser.GetMenuBackDown( controllerNum ) && currentColour != -1 && cooldownTimer == 0 ) {
                    SoundManager.PlayMenuScroll(3);
                    state = CharacterSelectStates.inactive;
                    if ( !costumesManager.costumes[ currentCostume ].character ) {
                        currentCostume = costumesManager.costumes[ currentCostume ].femaleSkeleton ? 1 : 0;
                    }
                    costumesManagerPhotonView.RPC( "FreeColor", PhotonTargets.MasterClient, currentColour, currentCostume, playerNum );
                    SetCooldown( countdownTime );
                    currentSprite.enabled = false;
                    currentColour = -1;
                    foreach ( ColoredObject co in GetComponentsInChildren<ColoredObject>() ) {
                        co.GoWhite();
                    }
                }

                // Moving right first collapses a non-character costume to 0 or 1. Index 0, or
                // index 1 when no characters are unlocked, becomes the skeleton swap. Any other
                // index steps forward and wraps from the last costume to 0. With characters
                // unlocked, 1 goes to 2.
                if ( owned && InputParser.GetHorizontal( controllerNum ) > 0.5f && cooldownTimer == 0 && !waitingForACostume ) {
                    SoundManager.PlayMenuScroll(1);
                    if (!costumesManager.costumes[currentCostume].character) {
                        prevC = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;
                    }
                    // Only a move that starts from a collapsed index of 0 or 1 records savedColour
                    // and savedCostume.
                    if (prevC < 2) {
                        savedColour = currentColour;
                        savedCostume = currentCostume;
                    }
                    if ((prevC == 1 && !costumesManager.GetAnyCharactersUnlocked()) || prevC == 0) {
                        prevC = costumesManager.GetGenderSwapCostume (currentCostume);
                        changeHue = false;
                    } else {
                        if (prevC == costumesManager.costumes.Length - 1) {
                            prevC = 0;
                        } else {
                            prevC ++;
                        }
                        changeHue = true;
                    }
                    waitingForACostume = true;
                    // Frees the costume held now (heldCostume, not the target) and then requests
                    // the target, both through the master.
                    costumesManagerPhotonView.RPC("FreeColor", PhotonTargets.MasterClient, currentColour, heldCostume, playerNum);
                    RequestColor ( currentColour, prevC, false, changeHue );
                    SetCooldown( countdownTime );
                }
                // Moving left mirrors moving right and sets the backwards flag. Index 1, or index
                // 0 when no characters are unlocked, becomes the skeleton swap. Otherwise index 0
                // wraps to the last costume and other indices step down.
                if ( owned && InputParser.GetHorizontal( controllerNum ) < -0.5f && cooldownTimer == 0 && !waitingForACostume ) {
                    SoundManager.PlayMenuScroll(2);
                    if (!costumesManager.costumes[currentCostume].character) {
                        prevC = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;
                    }
                    if (prevC < 2) {
                        savedColour = currentColour;
                        savedCostume = currentCostume;
                    }
                    if (prevC == 1 || (prevC == 0 && !costumesManager.GetAnyCharactersUnlocked())) {
                        prevC = costumesManager.GetGenderSwapCostume (currentCostume);
                        changeHue = false;
                    } else {
                        if (prevC == 0) {
                            prevC = costumesManager.costumes.Length - 1;
                        } else {
                            prevC --;
                        }
                        changeHue = true;
                    }
                    waitingForACostume = true;
                    costumesManagerPhotonView.RPC("FreeColor", PhotonTargets.MasterClient, currentColour, heldCostume, playerNum);
                    RequestColor ( currentColour, prevC, true, changeHue );
                    SetCooldown( countdownTime );
                }
                // Down enters colour select, but only from a non-character costume.
                if ( owned && InputParser.GetVertical( controllerNum ) < -0.5f && currentColour != -1 && cooldownTimer == 0f && !costumesManager.costumes[ currentCostume ].character && !waitingForACostume ) {
                    SoundManager.PlayMenuScroll(0);
                    state = CharacterSelectStates.colourSelect;
                    SetCooldown( countdownTime );
                }
                break;

            case CharacterSelectStates.colourSelect:
                // newC stays -1 unless left or right is pressed this frame.
                int newC = -1;
                if ( owned && InputParser.GetMenuNextDown( controllerNum ) && currentColour != -1 && cooldownTimer == 0f && stateCooldownTimer <= 0f && !waitingForACostume ) {
                    CharacterReady();
                }
                if ( owned && !NetworkManager.instance && InputParser.GetMenuBackDown( controllerNum ) && currentColour != -1 && cooldownTimer == 0 ) {
                    SoundManager.Play("GUI/MenuDeselect");
                    state = CharacterSelectStates.inactive;
                    // Here the costume collapses to 0 or 1 by skeleton whether or not it is a
                    // character.
                    currentCostume = costumesManager.costumes[ currentCostume ].femaleSkeleton ? 1 : 0;
                    costumesManagerPhotonView.RPC( "FreeColor", PhotonTargets.MasterClient, currentColour, currentCostume, playerNum );
                    SetCooldown( countdownTime );
                    currentSprite.enabled = false;
                    currentColour = -1;
                    foreach ( ColoredObject co in GetComponentsInChildren<ColoredObject>() ) {
                        co.GoWhite();
                    }
                }

                if ( owned && InputParser.GetHorizontal( controllerNum ) > 0.5f && cooldownTimer == 0f && !waitingForACostume ) {
                    SoundManager.PlayMenuScroll(1);
                    // Colours cycle through 0 to 8, so right from 8 gives 0 and left from 0 gives
                    // 8.
                    newC = ( currentColour == 8 ) ? 0 : currentColour + 1;
                    // The costume freed is the collapsed 0 or 1, not the full costume index. The
                    // request keeps currentCostume.
                    int prevFemaleSkeleton = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;
                    waitingForACostume = true;
                    costumesManagerPhotonView.RPC("FreeColor", PhotonTargets.MasterClient, currentColour, prevFemaleSkeleton, playerNum);
                    RequestColor ( newC, currentCostume );
                    SetCooldown( countdownTime );
                }
                if ( owned && InputParser.GetHorizontal( controllerNum ) < -0.5f && cooldownTimer == 0f && !waitingForACostume ) {
                    SoundManager.PlayMenuScroll(2);
                    newC = ( currentColour == 0 ) ? 8 : currentColour - 1;
                    int prevFemaleSkeleton = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;
                    waitingForACostume = true;
                    costumesManagerPhotonView.RPC("FreeColor", PhotonTargets.MasterClient, currentColour, prevFemaleSkeleton, playerNum);
                    RequestColor ( newC, currentCostume, true, false );
                    SetCooldown( countdownTime );
                }
                // Up returns to character select and down moves on to costume select. Both are
                // blocked while a request is pending.
                if ( owned && InputParser.GetVertical( controllerNum ) > 0.5f && currentColour != -1 && cooldownTimer == 0f && !waitingForACostume ) {
                    SoundManager.PlayMenuScroll(3);
                    state = CharacterSelectStates.characterSelect;
                    SetCooldown( countdownTime );
                }
                if ( owned && InputParser.GetVertical( controllerNum ) < -0.5f && currentColour != -1 && cooldownTimer == 0f && !waitingForACostume ) {
                    SoundManager.PlayMenuScroll(0);
                    state = CharacterSelectStates.costumeSelect;
                    SetCooldown( countdownTime );
                }

                break;

            case CharacterSelectStates.costumeSelect:
                // Costume steps here change currentCostume locally through NextCostume and
                // PrevCostume without asking the master, so ready does not wait on
                // waitingForACostume.
                if ( owned && InputParser.GetMenuNextDown( controllerNum ) && currentColour != -1 && cooldownTimer == 0f && stateCooldownTimer <= 0f ) {
                    CharacterReady();
                }
                if ( owned && !NetworkManager.instance && InputParser.GetMenuBackDown( controllerNum ) && currentColour != -1 && cooldownTimer == 0 ) {
                    SoundManager.PlayMenuScroll(0);
                    state = CharacterSelectStates.inactive;
                    if ( !costumesManager.costumes[ currentCostume ].character ) {
                        currentCostume = costumesManager.costumes[ currentCostume ].femaleSkeleton ? 1 : 0;
                    }
                    costumesManagerPhotonView.RPC( "FreeColor", PhotonTargets.MasterClient, currentColour, currentCostume, playerNum );
                    SetCooldown( countdownTime );
                    currentSprite.enabled = false;
                    currentColour = -1;
                    foreach ( ColoredObject co in GetComponentsInChildren<ColoredObject>() ) {
                        co.GoWhite();
                    }
                }

                if ( owned && InputParser.GetHorizontal( controllerNum ) > 0.5f && cooldownTimer == 0 ) {
                    SoundManager.PlayMenuScroll(1);
                    NextCostume();
                    SetCooldown( countdownTime );
                }
                if ( owned && InputParser.GetHorizontal( controllerNum ) < -0.5f && cooldownTimer == 0 ) {
                    SoundManager.PlayMenuScroll(2);
                    PrevCostume();
                    SetCooldown( countdownTime );
                }
                if ( owned && InputParser.GetVertical( controllerNum ) > 0.5 && currentColour != -1 && cooldownTimer == 0f ) {
                    SoundManager.PlayMenuScroll(3);
                    state = CharacterSelectStates.colourSelect;
                    SetCooldown( countdownTime );
                }



                break;

            case CharacterSelectStates.ready:
                // The sprite is hidden on every ready frame. BackApproved turns it back on.
                if ( currentSprite ) {
                    currentSprite.enabled = false;
                }
                int gamePad = InputParser.GetGamePad() == -1 ? 0 : InputParser.GetGamePad();
                // Back while ready is forwarded to the master as RequestBack, whose answer is
                // BackApproved. The RunTeam slot tied to the current gamepad ignores back.
                if ( owned && InputParser.GetMenuBackDown( controllerNum ) && currentColour != -1 && cooldownTimer == 0 ) {
                    if (!(playerNum == gamePad && gameManager.gameMode == (int)gameModes.RunTeam)) {
                        if (gameManager.gameMode == (int)gameModes.RunTeam && playerNum == InputParser.GetGamePad()) {
                            costumesManager.IWantOut();
                        } else {
                            costumesManagerPhotonView.RPC( "RequestBack", PhotonTargets.MasterClient,  playerNum );
                        }
                    }
                }
                break;
        }

        // Redresses when the costume differs from the previous frame. The dress-up timer is
        // overridden only when both costumes are non-character and share a skeleton.
        if ( prevCostume != currentCostume ) {
            bool overrideTimer = !costumesManager.costumes[prevCostume].character && !costumesManager.costumes[currentCostume].character && costumesManager.costumes[prevCostume].femaleSkeleton == costumesManager.costumes[currentCostume].femaleSkeleton;
            SwitchSprite(costumesManager.costumes[currentCostume].femaleSkeleton);
            currentSprite.GetComponent<AnimationSetter>().DressUpAll(costumesManager.costumes[currentCostume], overrideTimer);
        }

        // Online, the label shows the network player name, stripped of unknown characters and
        // marked Japanese when it is detected as such. Offline, the label is rebuilt only on the
        // frame after colour or costume changed.
        if ( NetworkManager.instance ) {
            var text = NetworkManager.playerNames[ playerNum ];
            var isJapanese = LocalizationDictionary.IsJapanese(text);
            LocalizationDictionary.RemoveUnknownCharacters(ref text, isJapanese);
            var lang = isJapanese ? Language.Japanese : Language.none;
            nameText.GetComponent<LocalizedText>().Write(text, false, lang);
        } else if ( changeName ) {
            changeName = false;
            Costume cos = costumesManager.costumes[ currentCostume ];
            string text = "";
            // Characters use their costume name. Other costumes use the slot's colour name plus
            // "val" or "hue" depending on the skeleton.
            if ( cos.character ) {
                text = cos.name;
            } else if ( cos.femaleSkeleton ) {
                text = costumesManager.GetColorName( playerNum ) + " val";
            } else {
                text = costumesManager.GetColorName( playerNum ) + " hue";
            }
            if ( text == "space queen satura" ) {
                text = "satura";
            }
            
            nameText.gameObject.GetComponent<LocalizedText>().Write( text );
        }

        // Applies the slot colour to the skeleton every frame. Costumes whose code is "CLON" are
        // tinted plain white (1, 1, 1, 1) instead.
        Color skeletonColor = costumesManager.GetColor( playerNum );

        if ( skeletonAnimation != null && costumesManager.costumes[ currentCostume ].code != "CLON" ) {
            skeletonAnimation.skeleton.R = skeletonColor.r;
            skeletonAnimation.skeleton.G = skeletonColor.g;
            skeletonAnimation.skeleton.B = skeletonColor.b;
            skeletonAnimation.skeleton.A = skeletonColor.a;
        } else if ( skeletonAnimation != null ) {
            skeletonAnimation.skeleton.R = 1;
            skeletonAnimation.skeleton.G = 1;
            skeletonAnimation.skeleton.B = 1;
            skeletonAnimation.skeleton.A = 1;
        }



        // changeName set here is acted on by the next frame's label update. Storing the values
        // last means the next frame compares against this frame's final state.
        if ( prevColour != currentColour || prevCostume != currentCostume ) {
            changeName = true;
        }
        prevColour = currentColour;
        prevCostume = currentCostume;
    }

    public void CharacterReady() {
        // Marks the slot ready locally, plays the voice line, then sends the appearance and the
        // ready flag to the master, in that order.
        state = CharacterSelectStates.ready;
        PlayReadySound( costumesManager.costumes[ currentCostume ].femaleSkeleton, costumesManager.GetCharacterCode( playerNum ) );
        SetCooldown( countdownTime );
        costumesManagerPhotonView.RPC( "SetAppearance", PhotonTargets.MasterClient, playerNum, costumesManager.costumes[ currentCostume ].code, costumesManager.costumes[ currentCostume ].femaleSkeleton );
        costumesManagerPhotonView.RPC( "SetReadyPlayers", PhotonTargets.MasterClient, playerNum, true );
    }

    //RPC applied

    [PunRPC]
    public void BackApproved() {
        // The master's approval of RequestBack. Only the owning client acts on it: it shows the
        // sprite again, returns to characterSelect and clears its ready flag on the master.
        if ( owned ) {
            SoundManager.Play("GUI/MenuDeselect");
            currentSprite.enabled = true;
            state = CharacterSelectStates.characterSelect;
            SetCooldown( countdownTime );
            costumesManagerPhotonView.RPC( "SetReadyPlayers", PhotonTargets.MasterClient, playerNum, false );
        }
    }

    [PunRPC]
    public void AppearanceApproved( int newColour, int newCostume ) {
        // The master's answer to RequestColor. overrideTimer is computed from the old costume
        // before it is overwritten. The RPC is ignored until costumes and ownership are known, in
        // which case waitingForACostume stays set.
        if ( costumesManager && ownershipChecked ) {
            waitingForACostume = false;
            bool overrideTimer = !costumesManager.costumes[currentCostume].character && !costumesManager.costumes[newCostume].character;
            currentColour = newColour;
            currentCostume = newCostume;
            SwitchSprite(costumesManager.costumes[newCostume].femaleSkeleton);
            currentSprite.GetComponent<AnimationSetter>().DressUpAll(costumesManager.costumes[newCostume], overrideTimer);
            Color skeletonColor = costumesManager.GetColor( playerNum );
            if ( costumesManager.costumes[ currentCostume ].code != "CLON" ) {
                skeletonAnimation.skeleton.R = skeletonColor.r;
                skeletonAnimation.skeleton.G = skeletonColor.g;
                skeletonAnimation.skeleton.B = skeletonColor.b;
                skeletonAnimation.skeleton.A = skeletonColor.a;
            } else {
                skeletonAnimation.skeleton.R = 1;
                skeletonAnimation.skeleton.G = 1;
                skeletonAnimation.skeleton.B = 1;
                skeletonAnimation.skeleton.A = 1;
            }

            foreach ( ColoredObject co in GetComponentsInChildren<ColoredObject>() ) {
                co.GoColor();
            }
        }
    }

    [PunRPC]
    public void UpdateState( int newState ) {
        // Uses the same filter as the serialized state: non-owned slots only, after the ownership
        // check, never inactive.
        if ( ownershipChecked && !owned && newState != (int)CharacterSelectStates.inactive ) {
            state = (CharacterSelectStates)newState;
        }
    }

    [PunRPC]
    void ShowFirstTime() {
        // Reveals the sprite and sets the colour to the slot index until the master's answer
        // replaces it.
        if ( currentSprite && costumesManager && ownershipChecked ) {
            currentSprite.enabled = true;
            currentSprite.GetComponent<SkeletonAnimation>().enabled = true;
            currentColour = playerNum;
        }
    }

    void RequestColor( int colour, int costume, bool backwards = false, bool character = false ) {
        // The request goes to the master, which answers with AppearanceApproved. The arguments are
        // stored for AskAgain.
        costumesManagerPhotonView.RPC("RequestColor", PhotonTargets.MasterClient, colour, costume, playerNum, backwards, character);
        rememberColour = colour;
        rememberCostume = costume;
        rememberBackwards = backwards;
        rememberCharacter = character;
    }

    public void AskAgain() {
        // Resends the last request only while an answer is still awaited; otherwise it does
        // nothing.
        if (waitingForACostume) {
            RequestColor ( rememberColour, rememberCostume, rememberBackwards, rememberCharacter );
        }
    }

    void NextCostume() {
        // Steps forward and wraps from the last costume to 0. It skips characters, locked costumes
        // and costumes of the other skeleton. With 10 costumes, index 9 wraps to 0. At worst it
        // comes round to the starting costume if that costume passes the same test.
        bool latestX = costumesManager.costumes[ currentCostume ].femaleSkeleton;
        do {
            if ( currentCostume > costumesManager.costumes.Length - 2 ) {
                currentCostume = 0;
            } else {
                currentCostume++;
            }
        } while ( costumesManager.costumes[ currentCostume ].character || costumesManager.costumes[ currentCostume ].femaleSkeleton != latestX  || costumesManager.costumes[ currentCostume ].locked);
        currentSprite.GetComponent<AnimationSetter>().DressUpAll(costumesManager.costumes[ currentCostume ], true);
        SetCooldown( countdownTime );
    }

    void PrevCostume() {
        // Mirrors NextCostume, stepping backwards. Index 0 wraps to the last costume.
        bool latestX = costumesManager.costumes[currentCostume].femaleSkeleton;
        do {
            if ( currentCostume < 1) {
                currentCostume = costumesManager.costumes.Length - 1;
            } else {
                currentCostume--;
            }
        } while ( costumesManager.costumes[ currentCostume ].character || costumesManager.costumes[ currentCostume ].femaleSkeleton != latestX  || costumesManager.costumes[ currentCostume ].locked);
        currentSprite.GetComponent<AnimationSetter>().DressUpAll(costumesManager.costumes[ currentCostume ], true);
        SetCooldown( countdownTime );
    }

    void SetCooldown( float time ) {
        // With a NetworkManager the delay is doubled, so a countdownTime of 0.2 gives 0.4 seconds.
        cooldownTimer = time;
        if ( NetworkManager.instance ) {
            cooldownTimer *= 2f;
        }
    }

    void SwitchSprite( bool val ) {
        // Passing true shows the val sprite and false shows the hue sprite. currentSprite and
        // skeletonAnimation follow the choice, so callers can use currentSprite straight after.
        hueSprite.enabled = !val;
        hueSprite.GetComponent<SkeletonAnimation>().enabled = !val;
        valSprite.enabled = val;
        valSprite.GetComponent<SkeletonAnimation>().enabled = val;
        currentSprite = val ? valSprite : hueSprite;
        skeletonAnimation = currentSprite.GetComponent<SkeletonAnimation>();
    }

    void PlayReadySound( bool isVal, string costumeCode ) {
        // Plays the "Select" voice for the given skeleton and costume code, with the other
        // arguments fixed at 0 and 2.
        SoundManager.PlayVoice("Select", isVal, 0, 2, costumeCode);
    }

}
