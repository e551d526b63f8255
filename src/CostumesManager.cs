/*
 * Runs costume and colour selection for nine player slots and supplies the chosen look to the rest
 * of the game. Start builds the costume tables and lock flags. OnLevelWasLoaded rebuilds the
 * slot-to-object map and starts Initialize on the selection screen. Update then resolves colour
 * requests and drives the start, back and online countdown prompts each frame. Colour ownership is
 * kept in assignedColours; requests arrive through RequestColor and DealWithRequests resolves one
 * per frame. Online, the master client applies changes and relays them over Photon RPCs, and sends
 * a full state copy to any client that asks through SendEverything.
 */
using System;
using System.Collections;
using UnityEngine;

public class CostumesManager : MonoBehaviour
{
	/// <summary>
	/// Copied into every readyPlayers slot by Start; it stays true unless Start runs in the
	/// MenuLogo or MenuPress scene.
	/// </summary>
	private bool testing = true;

	/// <summary>
	/// Colour index per player slot, from -1 to 9. With -1, palette lookups fall back to the slot
	/// number, so slot 3 holding -1 uses palette entry 3.
	/// </summary>
	private int[] playerColors = new int[9];

	/// <summary>
	/// Costume per player slot. Start and Initialize fill every slot with costumes[0];
	/// DealWithRequests and SetAppearance replace entries.
	/// </summary>
	private Costume[] playerCostumes = new Costume[9];

	public Costume[] costumes;

	private bool[] readyPlayers = new bool[9];

	private GameObject[] players = new GameObject[9];

	/// <summary>
	/// The ten names line up with palette indices. Index 9 is returned for the gamepad's slot in
	/// RunTeam mode, while ordinary colour choices cycle through 0 to 8.
	/// </summary>
	private string[] colorNames = new string[10]
	{
		"red",
		"blue",
		"yellow",
		"lime",
		"cyan",
		"pink",
		"purple",
		"orange",
		"green",
		"grey"
	};

	private CharacterSelect[] characterSelects = new CharacterSelect[9];

	private bool startedToInitialize;

	private bool initialized;

	/// <summary>
	/// Colour-taken table with one row per colour 0 to 8, each row costumes.Length wide.
	/// Non-character costumes use column 0 or 1 by skeleton (male 0, female 1), so all of them
	/// share two columns; character costumes use their own costume index. Initialize allocates the
	/// rows, and SetAssignedColours ignores updates until then.
	/// </summary>
	private bool[][] assignedColours = new bool[9][];

	/// <summary>
	/// Per player and per costume, the colour last asked for, or -1 when no request is pending.
	/// DealWithRequests consumes and clears these entries.
	/// </summary>
	private int[][] requestedColours = new int[9][];

	private bool[] hasRequested = new bool[9];

	private bool selectionScreen;

	private bool finished;

	private bool manyPlayers;

	private GameManager gameManager;

	/// <summary>
	/// While the screen is initialized, Update recounts selecting and playersReady every frame from
	/// the CharacterSelect states. The RPC increments and decrements further down only hold until
	/// that recount.
	/// </summary>
	private int selecting;

	private int playersReady;

	private bool iAmReady;

	private bool iAmReady2;

	private bool ignoreReady;

	/// <summary>
	/// Direction of each player's last request, where true means backwards. DealWithRequests steps
	/// through costumes and colours in this direction when the wanted one is taken.
	/// </summary>
	private bool[] lastDirection = new bool[9];

	private bool[] wantsCharacter = new bool[9];

	private bool[] playingLastTime = new bool[9];

	public bool noCharacterSelect;

	private float controlTimer;

	/// <summary>
	/// Lock flags per player slot and costume. Slots this client controls follow the local unlock
	/// state; other slots take what ShareUnlocks receives.
	/// </summary>
	private bool[][] lockedForPlayer = new bool[9][];

	/// <summary>
	/// The local lock state, packed by GetUnlocks into three 24-bit codes for costumes 0-23, 24-47
	/// and 48-71. ShareUnlocks compares received codes against these.
	/// </summary>
	private int lockedCode1;

	private int lockedCode2;

	private int lockedCode3;

	private bool[] askedBack = new bool[9];

	private bool[] playersJoining = new bool[9];

	/// <summary>
	/// Countdown in seconds for public online games. Positive infinity means it is not running;
	/// Update starts it from waitTimerSeconds once enough players are present.
	/// </summary>
	private float onlineTimer = float.PositiveInfinity;

	/// <summary>
	/// For each costume, the index of a costume with the same code but the other skeleton, or -1
	/// when there is none. Start fills it.
	/// </summary>
	private int[] genderSwapCostumes;

	private bool anyCharactersUnlocked;

	public GameObject transition;

	private bool startHasBeenPressed;

	/// <summary>
	/// noGoingBack and noGoingForward form a handshake. RequestStart sets the first unless a back
	/// request is pending, RequestBack sets the second unless a start is pending, and Update
	/// consumes whichever one is set.
	/// </summary>
	private bool noGoingBack;

	private bool noGoingForward;

	private GameObject askedStart;

	private int joinedPlayers;

	private int inGameJoinRequest;

	private PhotonView photonView;

	private bool startedAsPrivate;

	private TextMesh onlineTimerText;

	private Renderer waitingForPlayers;

	private Animator holdB;

	private float pressingBackTime;

	private float checkAssignmentsTimer;

	private bool sendingEverything;

	/// <summary>
	/// In Update's offline branch, the three touch flags play the same roles as pressing, holding
	/// and releasing the menu back button.
	/// </summary>
	public bool touchBackStart;

	public bool touchBack;

	public bool touchBackEnd;

	public GameObject[] trails;

	private MenuObject pressStart;

	private MenuObject notEnoughPlayers;

	private MenuObject keepPrivate;

	private MenuObject switchPublic;

	private Renderer fadedBackground;

	/// <summary>
	/// Builds the costume tables. Each costume after the first takes any fully transparent palette
	/// entry from costumes[0]. A costume counts as locked only when neither CHAR_&lt;code&gt; nor
	/// CHAR_&lt;code&gt;_GUEST is unlocked; for code ABC, both CHAR_ABC and CHAR_ABC_GUEST are
	/// checked. iAmReady is set last, and from then on WearCostume uses the player costumes instead
	/// of costumes[0].
	/// </summary>
	private void Start()
	{
		photonView = PhotonView.Get(this);
		gameManager = GameManager.instance;
		genderSwapCostumes = new int[costumes.Length];
		// The && binds first, so the MenuChallenge scene initializes even when initialized is
		// already set.
		if ((!initialized && Application.loadedLevelName == "MenuCharacterSelect") || Application.loadedLevelName == "MenuChallenge")
		{
			Initialize();
		}
		if (Application.loadedLevelName == "MenuLogo" || Application.loadedLevelName == "MenuPress")
		{
			testing = false;
		}
		for (int i = 0; i < 9; i++)
		{
			playerColors[i] = i;
			playerCostumes[i] = costumes[0];
			readyPlayers[i] = testing;
			characterSelects[i] = null;
			lockedForPlayer[i] = new bool[costumes.Length];
			for (int j = 0; j < costumes.Length; j++)
			{
				lockedForPlayer[i][j] = false;
			}
		}
		for (int k = 0; k < costumes.Length; k++)
		{
			if (k != 0)
			{
				// Only palette entries 0 to 9 are examined. An entry equal to transparent black
				// counts as unset and takes the base costume's colour.
				for (int l = 0; l < 10; l++)
				{
					if (l == 10 || costumes[k].palette[l] == new Color(0f, 0f, 0f, 0f))
					{
						costumes[k].palette[l] = costumes[0].palette[l];
					}
				}
			}
			genderSwapCostumes[k] = -1;
			// When several costumes match, the last one found wins.
			for (int m = 0; m < costumes.Length; m++)
			{
				if (costumes[k].code == costumes[m].code && costumes[k].femaleSkeleton != costumes[m].femaleSkeleton)
				{
					genderSwapCostumes[k] = m;
				}
			}
			costumes[k].locked = !UnlockTracker.GetUnlocked("CHAR_" + costumes[k].code) && !UnlockTracker.GetUnlocked("CHAR_" + costumes[k].code + "_GUEST");
			if (costumes[k].character && !costumes[k].locked)
			{
				anyCharactersUnlocked = true;
			}
			for (int n = 0; n < 9; n++)
			{
				lockedForPlayer[n][k] = costumes[k].locked;
			}
		}
		// The codes come from the local costumes[].locked flags, so ShareUnlocks can detect when
		// another client holds a different copy.
		lockedCode1 = GetUnlocks(0, 0);
		lockedCode2 = GetUnlocks(0, 1);
		lockedCode3 = GetUnlocks(0, 2);
		iAmReady = true;
	}

	/// <summary>
	/// Resets per-scene state, rebuilds the players slot table from Player-tagged objects,
	/// refreshes the lock flags and may award an achievement. At level index 3 each slot comes from
	/// CharacterSelect.playerNum, and that CharacterSelect is cached as well; in other levels the
	/// slot comes from MovementController.playerNum.
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		if (NetworkManager.instance && NetworkManager.instance.publicGame && GameManager.instance)
		{
			GameManager.instance.currentMusic = LevelSongs.MainLoop.ToString();
		}
		onlineTimer = float.PositiveInfinity;
		initialized = false;
		int myPlayer;
		if (Application.loadedLevelName != "Loading")
		{
			startHasBeenPressed = false;
			for (int i = 0; i < 9; i++)
			{
				if (players != null & (players.Length >= 9))
				{
					players[i] = null;
				}
			}
			GameObject[] playerObjects = GameObject.FindGameObjectsWithTag("Player");
			for (int j = 0; j < playerObjects.Length; j++)
			{
				if (level == 3)
				{
					CharacterSelect characterSelect = playerObjects[j].GetComponent<CharacterSelect>();
					if (characterSelect != null)
					{
						if (players != null & (players.Length >= characterSelect.playerNum))
						{
							players[characterSelect.playerNum] = playerObjects[j];
						}
						if (characterSelects != null & (characterSelects.Length >= characterSelect.playerNum))
						{
							characterSelects[characterSelect.playerNum] = playerObjects[j].GetComponent<CharacterSelect>();
						}
					}
					continue;
				}
				MovementController movementController = playerObjects[j].GetComponent<MovementController>();
				if (movementController != null && players != null & (players.Length > movementController.playerNum))
				{
					players[movementController.playerNum] = playerObjects[j];
				}
			}
			// Only the instance on GameManager.instance's object starts initialization. It goes
			// through WaitForInitialize rather than calling Initialize directly.
			if (level == 3 && GetComponent<GameManager>() == GameManager.instance)
			{
				StartCoroutine("WaitForInitialize");
				selectionScreen = true;
			}
			else
			{
				joinedPlayers = 0;
				selectionScreen = false;
				if (!iAmReady2)
				{
					iAmReady2 = false;
					iAmReady2 = true;
				}
			}
		}
		myPlayer = -1;
		for (int k = 0; k < costumes.Length; k++)
		{
			costumes[k].locked = !UnlockTracker.GetUnlocked("CHAR_" + costumes[k].code) && !UnlockTracker.GetUnlocked("CHAR_" + costumes[k].code + "_GUEST");
			if (costumes[k].character && !costumes[k].locked)
			{
				anyCharactersUnlocked = true;
			}
			for (int l = 0; l < 9; l++)
			{
				// Offline, and in the victory and online menu scenes, every slot takes the local
				// lock state. Otherwise only slots this client controls do, and other slots keep
				// what ShareUnlocks set. The last controlled slot found becomes myPlayer.
				if (lockedForPlayer[l] != null && (!NetworkManager.instance || Application.loadedLevel == GameManager.instance.victoryScreenNumber || Application.loadedLevel == GameManager.instance.onlineMenuNumber || NetworkManager.playersIControl[l]))
				{
					lockedForPlayer[l][k] = costumes[k].locked;
					if (NetworkManager.playersIControl[l])
					{
						myPlayer = l;
					}
				}
			}
		}
		if (myPlayer != -1)
		{
			lockedCode1 = GetUnlocks(myPlayer, 0);
			lockedCode2 = GetUnlocks(myPlayer, 1);
			lockedCode3 = GetUnlocks(myPlayer, 2);
		}
		// The achievement check runs only when the level index is at least randomRunEasyLow and
		// PlayerSpawner reports nine players.
		if (Application.loadedLevelName == "Loading" || Application.loadedLevel < GameManager.instance.randomRunEasyLow || GameManager.instance.GetComponent<PlayerSpawner>().PlayersNum() != 9)
		{
			return;
		}
		// Pairwise check over all slots: any two slots whose costumes share a code clear
		// allDifferent, for example slots 2 and 7 both wearing code X. Only the code is compared;
		// the skeleton is ignored.
		bool allDifferent = true;
		for (int m = 0; m < 9; m++)
		{
			for (int n = 0; n < m; n++)
			{
				if (playerCostumes != null && playerCostumes.Length > Mathf.Max(m, n) && playerCostumes[m] != null && playerCostumes[n] != null && playerCostumes[m].code == playerCostumes[n].code)
				{
					allDifferent = false;
				}
			}
		}
		if (allDifferent && !GameManager.instance.IsItCMaster())
		{
			AchievementTracker.CompleteAchievement("gang");
		}
	}

	/// <summary>
	/// Polls every 0.05 s while a connection attempt has no NetworkManager yet or a level
	/// transition exists. It then initializes only if level index 3 is still loaded, so a scene
	/// change during the wait skips initialization.
	/// </summary>
	private IEnumerator WaitForInitialize()
	{
		while ((!NetworkManager.instance && NetworkManager.tryingToConnect) || LevelTransition.instance)
		{
			yield return new WaitForSeconds(0.05f);
		}
		if (Application.loadedLevel == 3)
		{
			Initialize();
		}
	}

	/// <summary>
	/// Prepares a selection session. If an online room is already closed, the client is sent back
	/// to the online menu instead. Otherwise it allocates the colour tables and sets up the online
	/// or offline side. It then either keeps previous colours and costumes (when coming back from a
	/// game) or resets them, and finally marks the screen initialized.
	/// </summary>
	private void Initialize()
	{
		if (NetworkManager.instance && !PhotonNetwork.room.open)
		{
			if (NetworkManager.instance)
			{
				MenuObjectRunbow goBackToOnlineMenu = NetworkManager.instance.goBackToOnlineMenu;
				NetworkManager.instance.Disconnect();
				GameManager.instance.GoingBackInMenus();
				goBackToOnlineMenu.ActivateByForce();
			}
			return;
		}
		for (int i = 0; i < 9; i++)
		{
			assignedColours[i] = new bool[costumes.Length];
			requestedColours[i] = new int[costumes.Length];
			for (int j = 0; j < costumes.Length; j++)
			{
				assignedColours[i][j] = false;
				requestedColours[i][j] = -1;
			}
		}
		// From this point SetAssignedColours accepts updates, because the rows now exist.
		startedToInitialize = true;
		if (!photonView)
		{
			photonView = PhotonView.Get(this);
		}
		// Online setup runs only when the view ID is above 900. A non-master client zeroes its
		// counters and asks the master for the full state through SendEverything; the master
		// broadcasts the game mode and opens the room.
		if ((NetworkManager.tryingToConnect || NetworkManager.instance) && photonView && photonView.viewID > 900)
		{
			NetworkManager networkManager = NetworkManager.instance;
			if (!networkManager && GameObject.Find("_NetworkManager") != null)
			{
				networkManager = GameObject.Find("_NetworkManager").GetComponent<NetworkManager>();
			}
			if (!PhotonNetwork.isMasterClient)
			{
				selecting = 0;
				playersReady = 0;
				photonView.RPC("SendEverything", PhotonTargets.MasterClient);
				if (networkManager)
				{
					gameManager.gameMode = networkManager.myGameMode;
				}
			}
			else
			{
				GameManager.instance.SendGameMode();
				if (networkManager)
				{
					networkManager.Open();
				}
			}
			// Switches on every child and grandchild of OnlineAssetsHandler, then adjusts the
			// labels. The password is hidden in public games and shown in private ones. The timer
			// and waiting labels start hidden, and Update shows them later.
			foreach (Transform child in GameObject.Find("OnlineAssetsHandler").transform)
			{
				child.gameObject.SetActive(true);
				foreach (Transform grandChild in child)
				{
					grandChild.gameObject.SetActive(true);
				}
			}
			GameObject passwordObject = GameObject.Find("Password");
			GameObject timerObject = GameObject.Find("Timer");
			GameObject waitingObject = GameObject.Find("Waiting");
			if (passwordObject && networkManager)
			{
				if (networkManager.publicGame)
				{
					passwordObject.SetActive(false);
				}
				else
				{
					passwordObject.GetComponent<TextMesh>().text = networkManager.getPassword();
				}
			}
			if (timerObject)
			{
				onlineTimerText = timerObject.GetComponent<TextMesh>();
				if (onlineTimerText)
				{
					foreach (Transform timerChild in onlineTimerText.transform)
					{
						timerChild.GetComponent<Renderer>().enabled = false;
					}
				}
			}
			if (waitingObject)
			{
				waitingForPlayers = GameObject.Find("Waiting").GetComponent<Renderer>();
				if (waitingForPlayers)
				{
					waitingForPlayers.enabled = false;
					foreach (Transform waitingChild in waitingForPlayers.transform)
					{
						waitingChild.GetComponent<Renderer>().enabled = false;
					}
				}
			}
		}
		else if (characterSelects[0] != null)
		{
			// Offline path: once slot 0 holds a CharacterSelect, all nine slots are expected to
			// hold one.
			for (int k = 0; k < 9; k++)
			{
				characterSelects[k].CheckOwnership();
			}
		}
		// Coming back from a game keeps colours and costumes but clears readiness and every
		// pending request, and the spawner is prepared for another round.
		if (GameManager.instance.DidWeComeBackInMenus())
		{
			selecting = playersReady;
			for (int l = 0; l < 9; l++)
			{
				readyPlayers[l] = false;
				hasRequested[l] = false;
				requestedColours[l] = new int[costumes.Length];
				for (int m = 0; m < costumes.Length; m++)
				{
					requestedColours[l][m] = -1;
				}
			}
			GameManager.instance.GetComponent<PlayerSpawner>().PrepareForAnotherGame();
		}
		else
		{
			// A fresh entry gives slot n colour n and the base costume.
			selecting = 0;
			for (int n = 0; n < 9; n++)
			{
				playerColors[n] = n;
				playerCostumes[n] = costumes[0];
				readyPlayers[n] = false;
				hasRequested[n] = false;
			}
		}
		iAmReady2 = false;
		finished = false;
		manyPlayers = false;
		playersReady = 0;
		selectionScreen = true;
		iAmReady2 = true;
		initialized = true;
	}

	/// <summary>
	/// Runs only on the selection screen. Each frame it looks up menu objects by name when they are
	/// not yet cached, handles one colour request, settles a pending start or back request and
	/// recounts selecting and ready players. It then runs one of three branches: offline (hold back
	/// to leave, start prompt), public online (countdown), or private online on the master (choice
	/// between keeping the game private and switching it to public).
	/// </summary>
	public void Update()
	{
		if (!selectionScreen)
		{
			return;
		}
		// Input blocking is lifted whenever NetworkSteam.overlay is false.
		if (CustomInput.blockInputs && !NetworkSteam.overlay)
		{
			CustomInput.blockInputs = false;
		}
		if (initialized)
		{
			if (pressStart == null)
			{
				pressStart = GameObject.Find("ReadyOffline").GetComponent<MenuObject>();
			}
			if (notEnoughPlayers == null)
			{
				notEnoughPlayers = GameObject.Find("NotEnoughPlayers").GetComponent<MenuObject>();
			}
			if (keepPrivate == null)
			{
				keepPrivate = GameObject.Find("ReadyOnlineKeep").GetComponent<MenuObject>();
			}
			if (switchPublic == null)
			{
				switchPublic = GameObject.Find("ReadyOnlineSwitch").GetComponent<MenuObject>();
			}
			if (fadedBackground == null)
			{
				fadedBackground = GameObject.Find("ReadyOnlineBackground").GetComponent<Renderer>();
			}
			DealWithRequests();
			int i;
			// A pending start wins over back requests: playingLastTime records who was ready, and
			// the asking menu object is approved. Otherwise every player that asked to go back is
			// approved through its CharacterSelect view.
			if (noGoingBack)
			{
				noGoingBack = false;
				for (int j = 0; j < 9; j++)
				{
					playingLastTime[j] = readyPlayers[j];
				}
				askedStart.GetComponent<MenuObjectRunbow>().StartApproved();
			}
			else if (noGoingForward)
			{
				noGoingForward = false;
				for (i = 0; i < 9; i++)
				{
					if (askedBack[i])
					{
						askedBack[i] = false;
						if (players[i] != null)
						{
							players[i].GetComponent<CharacterSelect>().photonView.RPC("BackApproved", PhotonTargets.All);
						}
					}
				}
			}
			// Counts are rebuilt from scratch: a ready state adds to playersReady, and any other
			// state except inactive adds to selecting. In RunTeam mode the gamepad's slot is
			// skipped. Every characterSelects slot must be filled at this point.
			selecting = 0;
			playersReady = 0;
			for (i = 0; i < 9; i++)
			{
				int gamePad = ((InputParser.GetGamePad() == -1) ? 0 : InputParser.GetGamePad());
				if (GameManager.instance.gameMode == (int)gameModes.RunTeam && gamePad == i)
				{
					continue;
				}
				if (characterSelects[i].state == CharacterSelectStates.ready)
				{
					playersReady++;
				}
				else if (characterSelects[i].state != CharacterSelectStates.inactive)
				{
					selecting++;
				}
			}
			// Holding back, by button or touch, accumulates time and blocks the start prompt;
			// releasing resets both. Reaching secondsForBack leaves the screen through IWantOut.
			if (NetworkManager.instance == null && !NetworkManager.tryingToConnect)
			{
				if (InputParser.GetMenuBackDown() || touchBackStart)
				{
					if (GameObject.Find("HoldB"))
					{
						holdB = GameObject.Find("HoldB").GetComponent<Animator>();
					}
					if (holdB)
					{
						holdB.SetBool("holdingB", true);
					}
					pressStart.blocked = true;
					pressingBackTime = 0f;
					if (touchBackStart)
					{
						touchBack = true;
					}
				}
				if (InputParser.GetMenuBack() || touchBack)
				{
					pressingBackTime += Time.deltaTime;
					if (touchBack)
					{
						touchBackStart = false;
					}
				}
				if (InputParser.GetMenuBackUp() || touchBackEnd)
				{
					if (holdB)
					{
						holdB.SetBool("holdingB", false);
					}
					pressStart.blocked = false;
					pressingBackTime = 0f;
					if (touchBackEnd)
					{
						touchBack = false;
					}
					touchBackEnd = false;
				}
				if (pressingBackTime >= gameManager.secondsForBack)
				{
					IWantOut();
					pressingBackTime = 0f;
					touchBackStart = false;
					touchBack = false;
					touchBackEnd = false;
				}
				// players always has nine entries, so this fires when nobody is selecting. If at
				// least getMinPlayers are ready, the start prompt is shown and only ready slots
				// may activate it. If fewer but some are ready, the not-enough-players notice
				// appears instead. finished keeps this from running again every frame.
				if (9 - selecting == players.Length && !finished)
				{
					finished = true;
					if (gameManager.getMinPlayers() <= playersReady)
					{
						for (int k = 0; k < 9; k++)
						{
							pressStart.AllowToActivate(k, readyPlayers[k]);
						}
						foreach (Renderer startRenderer in pressStart.GetComponentsInChildren<Renderer>())
						{
							startRenderer.enabled = true;
						}
						pressStart.selected = true;
					}
					else if (playersReady > 0)
					{
						CssSelect(notEnoughPlayers, visible: true, selected: true);
					}
				}
				// Once someone goes back to selecting, both prompts are hidden again.
				if (finished && 9 - selecting != players.Length)
				{
					finished = false;
					foreach (Renderer startRenderer in pressStart.GetComponentsInChildren<Renderer>())
					{
						startRenderer.enabled = false;
					}
					pressStart.selected = false;
					CssSelect(notEnoughPlayers);
				}
			}
			else if (NetworkManager.instance && NetworkManager.instance.publicGame)
			{
				// When a game has been switched from private to public, the private choice menu
				// left over from that branch is removed.
				if (startedAsPrivate)
				{
					startedAsPrivate = false;
					finished = false;
					CssSelect(keepPrivate);
					CssSelect(switchPublic);
					fadedBackground.enabled = false;
				}
				int playersInGameCount = 0;
				for (int l = 0; l < 9; l++)
				{
					playersInGameCount += ((NetworkManager.playersInGame[l] ? 1 : 0));
				}
				int minOnlinePlayers = 2;
				// If fewer than two players are in the game or in the room, the countdown stops
				// and the waiting label is shown.
				if (playersInGameCount < minOnlinePlayers || PhotonNetwork.room.playerCount < 2)
				{
					onlineTimer = float.PositiveInfinity;
					if (waitingForPlayers)
					{
						waitingForPlayers.enabled = true;
						foreach (Transform waitingChild in waitingForPlayers.transform)
						{
							waitingChild.GetComponent<Renderer>().enabled = true;
						}
					}
					if (onlineTimerText)
					{
						foreach (Transform timerChild in onlineTimerText.transform)
						{
							timerChild.GetComponent<Renderer>().enabled = false;
						}
					}
				}
				else
				{
					if (waitingForPlayers)
					{
						waitingForPlayers.enabled = false;
						foreach (Transform waitingChild in waitingForPlayers.transform)
						{
							waitingChild.GetComponent<Renderer>().enabled = false;
						}
					}
					// The countdown starts at waitTimerSeconds and then loses frame time each
					// frame. Below zero the room is closed. While the timer is negative, the
					// master shares every in-game player's unlock codes and forces keepPrivate
					// each frame, and below -3 the client disconnects back to the online menu.
					if (onlineTimer == float.PositiveInfinity)
					{
						onlineTimer = NetworkManager.instance.waitTimerSeconds;
					}
					else if (onlineTimer < 1f && onlineTimer >= 0f)
					{
						onlineTimer -= Time.deltaTime;
					}
					else if (onlineTimer < 0f)
					{
						NetworkManager.instance.Close();
						onlineTimer -= Time.deltaTime;
						if (onlineTimer < -3f)
						{
							MenuObjectRunbow goBackToOnlineMenu = NetworkManager.instance.goBackToOnlineMenu;
							NetworkManager.instance.Disconnect();
							GameManager.instance.GoingBackInMenus();
							goBackToOnlineMenu.ActivateByForce();
						}
						if (PhotonNetwork.isMasterClient)
						{
							int unlocks1 = 0;
							int unlocks2 = 0;
							int unlocks3 = 0;
							for (int m = 0; m < 9; m++)
							{
								if (NetworkManager.playersInGame[m])
								{
									unlocks1 = GetUnlocks(m, 0);
									unlocks2 = GetUnlocks(m, 1);
									unlocks3 = GetUnlocks(m, 2);
									photonView.RPC("ShareUnlocks", PhotonTargets.OthersBuffered, m, unlocks1, unlocks2, unlocks3);
								}
							}
							keepPrivate.ActivateByForce();
						}
					}
					else
					{
						onlineTimer -= Time.deltaTime;
					}
					if (onlineTimerText)
					{
						// The label shows the timer rounded to whole seconds and never below 0, so
						// 3.6 shows 4 and -1.2 shows 0.
						onlineTimerText.text = Mathf.RoundToInt(Mathf.Max(0f, onlineTimer)).ToString();
						foreach (Transform timerChild in onlineTimerText.transform)
						{
							timerChild.GetComponent<Renderer>().enabled = true;
						}
					}
				}
			}
			else
			{
				// Private online: only the master drives the prompts; other clients return here.
				if (!NetworkManager.instance || !PhotonNetwork.isMasterClient)
				{
					return;
				}
				startedAsPrivate = true;
				// When everyone is done selecting, enough players are ready and the room holds
				// more than one person, the keep-private and switch-public choices are shown. Only
				// ready slots may activate them. Unlock codes are shared so other clients learn
				// each player's locks.
				if (!finished && selecting == 0 && playersReady > 0 && gameManager.getMinPlayers() <= playersReady && PhotonNetwork.room.playerCount > 1)
				{
					finished = true;
					manyPlayers = true;
					CssSelect(notEnoughPlayers);
					CssSelect(keepPrivate, visible: true, selected: true);
					CssSelect(switchPublic, visible: true);
					for (int n = 0; n < 9; n++)
					{
						keepPrivate.AllowToActivate(n, readyPlayers[n]);
						switchPublic.AllowToActivate(n, readyPlayers[n]);
					}
					fadedBackground.enabled = true;
					int unlocks1 = 0;
					int unlocks2 = 0;
					int unlocks3 = 0;
					for (int p = 0; p < 9; p++)
					{
						if (NetworkManager.playersInGame[p])
						{
							unlocks1 = GetUnlocks(p, 0);
							unlocks2 = GetUnlocks(p, 1);
							unlocks3 = GetUnlocks(p, 2);
							photonView.RPC("ShareUnlocks", PhotonTargets.OthersBuffered, p, unlocks1, unlocks2, unlocks3);
						}
					}
				}
				// When too few players are ready or the master is alone, the not-enough-players
				// notice replaces the choices. manyPlayers lets this replace a choice that is
				// already shown.
				if ((!finished || manyPlayers) && selecting == 0 && playersReady > 0 && (gameManager.getMinPlayers() > playersReady || PhotonNetwork.room.playerCount <= 1))
				{
					finished = true;
					manyPlayers = false;
					CssSelect(keepPrivate);
					CssSelect(switchPublic);
					fadedBackground.enabled = false;
					CssSelect(notEnoughPlayers, visible: true, selected: true);
				}
				// If someone is selecting again, or nobody is ready, every prompt is hidden.
				if (finished && (selecting != 0 || playersReady == 0))
				{
					finished = false;
					manyPlayers = false;
					CssSelect(keepPrivate);
					CssSelect(switchPublic);
					fadedBackground.enabled = false;
					CssSelect(notEnoughPlayers);
				}
			}
		}
	}

	/// <summary>
	/// Shows or hides a menu object by toggling all child renderers, all MenuVisibility components
	/// and its own collider. With the default arguments it hides and deselects the object; with
	/// selected set it calls Select. A null object is ignored.
	/// </summary>
	private void CssSelect(MenuObject menuObject, bool visible = false, bool selected = false)
	{
		if (menuObject == null)
		{
			return;
		}
		foreach (Renderer childRenderer in menuObject.GetComponentsInChildren<Renderer>())
		{
			childRenderer.enabled = visible;
		}
		foreach (MenuVisibility childVisibility in menuObject.GetComponentsInChildren<MenuVisibility>())
		{
			childVisibility.enabled = visible;
		}
		if (menuObject.GetComponent<Collider>())
		{
			menuObject.GetComponent<Collider>().enabled = visible;
		}
		if (selected)
		{
			menuObject.Select();
		}
		else
		{
			menuObject.selected = false;
		}
	}

	public bool Initialized()
	{
		return initialized;
	}

	private static bool InRange(int index, int length)
	{
		return index >= 0 && index < length;
	}

	/// <summary>
	/// Accepts colours from -1 to 9. The master relays the value to other clients through
	/// SetPlayerColors. mightHaveMore is kept in ignoreReady until WearCostume clears it.
	/// </summary>
	[PunRPC]
	public void SetColor(int playerNum, int color, bool mightHaveMore = false)
	{
		if (!InRange(playerNum, playerColors.Length) || color < -1 || color >= colorNames.Length)
		{
			return;
		}
		playerColors[playerNum] = color;
		if (PhotonNetwork.isMasterClient)
		{
			photonView.RPC("SetPlayerColors", PhotonTargets.Others, playerNum, color);
		}
		ignoreReady = mightHaveMore;
	}

	/// <summary>
	/// Finds the costume by code and skeleton; the last match in costumes wins, and an unknown pair
	/// is ignored. Only the master relays the change, so clients that receive it from the master do
	/// not send it back.
	/// </summary>
	[PunRPC]
	public void SetAppearance(int playerNum, string costumeCode, bool female)
	{
		if (!InRange(playerNum, playerCostumes.Length))
		{
			return;
		}
		Costume costume = null;
		foreach (Costume candidate in costumes)
		{
			if (candidate.code == costumeCode && candidate.femaleSkeleton == female)
			{
				costume = candidate;
			}
		}
		if (costume == null)
		{
			return;
		}
		playerCostumes[playerNum] = costume;
		if (PhotonNetwork.isMasterClient)
		{
			photonView.RPC("SetAppearance", PhotonTargets.Others, playerNum, costume.code, costume.femaleSkeleton);
		}
	}

	/// <summary>
	/// The master sends this from SendEverything2 so a joining client's countdown matches its own.
	/// </summary>
	[PunRPC]
	public void UpdateTime(float newTimer)
	{
		onlineTimer = newTimer;
	}

	/// <summary>
	/// Applies a player's costume and colour to a skeleton, taking the look from player2Num (which
	/// defaults to playerNum). Before Start sets iAmReady, the base costume is used. The palette
	/// index is the player's colour, or the slot number when the colour is -1; in RunTeam mode the
	/// gamepad's slot uses base palette entry 9. Without otherAnimation, it colours each
	/// Player-tagged MovementController with playerNum and dresses animation for each; with
	/// otherAnimation, only that one is dressed.
	/// </summary>
	public void WearCostume(int playerNum, SkeletonAnimation animation, int player2Num = -1, SkeletonAnimation otherAnimation = null, bool superPunch = false)
	{
		Color color = Color.white;
		if (player2Num == -1)
		{
			player2Num = playerNum;
		}
		Costume costume = ((!iAmReady) ? costumes[0] : playerCostumes[player2Num]);
		color = costume.palette[(playerColors[player2Num] > -1) ? playerColors[player2Num] : player2Num];
		int gamePad = ((InputParser.GetGamePad() == -1) ? 0 : InputParser.GetGamePad());
		if (playerNum == gamePad && GameManager.instance.gameMode == (int)gameModes.RunTeam)
		{
			color = costumes[0].palette[9];
		}
		if (ignoreReady || (iAmReady && iAmReady2))
		{
			ignoreReady = false;
		}
		if (otherAnimation == null)
		{
			GameObject[] playerObjects = GameObject.FindGameObjectsWithTag("Player");
			foreach (GameObject playerObject in playerObjects)
			{
				MovementController movementController = playerObject.GetComponent<MovementController>();
				if (movementController && movementController.playerNum == playerNum)
				{
					movementController.setColor(color);
					animation.gameObject.GetComponent<AnimationSetter>().DressUpAll(costume, false, superPunch);
					// The CLON costume keeps a white tint instead of the palette colour.
					if (costume.code != "CLON")
					{
						animation.skeleton.R = color.r;
						animation.skeleton.G = color.g;
						animation.skeleton.B = color.b;
						animation.skeleton.A = color.a;
					}
					else
					{
						animation.skeleton.R = 1f;
						animation.skeleton.G = 1f;
						animation.skeleton.B = 1f;
						animation.skeleton.A = 1f;
					}
				}
			}
		}
		else
		{
			otherAnimation.gameObject.GetComponent<AnimationSetter>().DressUpAll(costume, false, superPunch);
			if (costume.code != "CLON")
			{
				otherAnimation.skeleton.R = color.r;
				otherAnimation.skeleton.G = color.g;
				otherAnimation.skeleton.B = color.b;
				otherAnimation.skeleton.A = color.a;
			}
			else
			{
				otherAnimation.skeleton.R = 1f;
				otherAnimation.skeleton.G = 1f;
				otherAnimation.skeleton.B = 1f;
				otherAnimation.skeleton.A = 1f;
			}
		}
	}

	/// <summary>
	/// Records a request for DealWithRequests: the colour for one costume, the direction to step if
	/// it is taken, and whether a character costume is wanted. If the row is missing because
	/// Initialize has not run, it is created with every entry -1. A later request for the same
	/// costume overwrites the earlier one.
	/// </summary>
	[PunRPC]
	public void RequestColor(int askedColor, int askedCostume, int askingPlayer, bool backwards, bool character)
	{
		if (!InRange(askingPlayer, requestedColours.Length) || !InRange(askedCostume, costumes.Length) || askedColor < -1 || askedColor >= colorNames.Length)
		{
			return;
		}
		if (requestedColours[askingPlayer] == null)
		{
			requestedColours[askingPlayer] = new int[costumes.Length];
			for (int i = 0; i < costumes.Length; i++)
			{
				requestedColours[askingPlayer][i] = -1;
			}
		}
		hasRequested[askingPlayer] = true;
		requestedColours[askingPlayer][askedCostume] = askedColor;
		lastDirection[askingPlayer] = backwards;
		wantsCharacter[askingPlayer] = character;
	}

	/// <summary>
	/// Releases a colour with the same column rule DealWithRequests uses: non-character costumes
	/// map to column 0 or 1 by skeleton, so a female non-character costume frees column 1. A colour
	/// of -1 frees nothing. The release is mirrored to other clients.
	/// </summary>
	[PunRPC]
	public void FreeColor(int freedColor, int freedCostume, int freeingPlayer)
	{
		if (!InRange(freedCostume, costumes.Length) || freedColor >= assignedColours.Length)
		{
			return;
		}
		int costumeIndex = freedCostume;
		if (!costumes[freedCostume].character)
		{
			costumeIndex = (costumes[freedCostume].femaleSkeleton ? 1 : 0);
		}
		if (freedColor > -1)
		{
			assignedColours[freedColor][costumeIndex] = false;
			photonView.RPC("SetAssignedColours", PhotonTargets.Others, freedColor, costumeIndex, false);
		}
	}

	/// <summary>
	/// Ignored once a start is pending or has been pressed; otherwise Update approves the request
	/// on its next frame.
	/// </summary>
	[PunRPC]
	public void RequestBack(int askingPlayer)
	{
		if (!InRange(askingPlayer, askedBack.Length))
		{
			return;
		}
		if (!noGoingBack && !startHasBeenPressed)
		{
			noGoingForward = true;
			askedBack[askingPlayer] = true;
		}
	}

	/// <summary>
	/// Ignored while a back request is pending. startHasBeenPressed stays set until the next level
	/// load and blocks later back requests.
	/// </summary>
	public void RequestStart(GameObject askingObject)
	{
		if (!noGoingForward)
		{
			startHasBeenPressed = true;
			noGoingBack = true;
			askedStart = askingObject;
		}
	}

	/// <summary>
	/// trails is indexed the same way as the palette: the player's colour, or the slot number when
	/// the colour is -1.
	/// </summary>
	public GameObject GetMyTrail(int playerNum)
	{
		return trails[(playerColors[playerNum] > -1) ? playerColors[playerNum] : playerNum];
	}

	/// <summary>
	/// Returns 9 for the gamepad's slot in RunTeam mode; otherwise returns the stored colour, which
	/// may be -1.
	/// </summary>
	public int GetColorNum(int playerNum)
	{
		int gamePad = ((InputParser.GetGamePad() == -1) ? 0 : InputParser.GetGamePad());
		if (playerNum == gamePad && GameManager.instance.gameMode == (int)gameModes.RunTeam)
		{
			return 9;
		}
		if (playerColors != null)
		{
			return playerColors[playerNum];
		}
		return -1;
	}

	/// <summary>
	/// Repairs missing or wrongly sized tables before reading them. An empty last slot fills every
	/// costume slot with costumes[0], and a negative colour in the last slot resets every colour to
	/// its slot index. The colour comes from the player's costume palette; with colour -1 it falls
	/// back to slot 0's costume palette at the slot number.
	/// </summary>
	public Color GetColor(int playerNum)
	{
		if (playerCostumes == null || playerCostumes.Length != 9)
		{
			playerCostumes = new Costume[9];
		}
		if (playerColors == null || playerColors.Length != 9)
		{
			playerColors = new int[9];
		}
		if (playerCostumes[8] == null)
		{
			for (int i = 0; i < 9; i++)
			{
				playerCostumes[i] = costumes[0];
			}
		}
		if (playerColors[8] < 0)
		{
			for (int j = 0; j < 9; j++)
			{
				playerColors[j] = j;
			}
		}
		int gamePad = ((InputParser.GetGamePad() == -1) ? 0 : InputParser.GetGamePad());
		if (playerNum == gamePad && GameManager.instance.gameMode == (int)gameModes.RunTeam)
		{
			return playerCostumes[0].palette[9];
		}
		if (playerColors != null && playerColors.Length > playerNum && playerColors[playerNum] > -1)
		{
			return playerCostumes[playerNum].palette[playerColors[playerNum]];
		}
		return playerCostumes[0].palette[playerNum];
	}

	/// <summary>
	/// With colour -1, the name at the slot's own index is returned.
	/// </summary>
	public string GetColorName(int playerNum)
	{
		int gamePad = ((InputParser.GetGamePad() == -1) ? 0 : InputParser.GetGamePad());
		if (playerNum == gamePad && GameManager.instance.gameMode == (int)gameModes.RunTeam)
		{
			return colorNames[9];
		}
		if (playerColors[playerNum] > -1)
		{
			return colorNames[playerColors[playerNum]];
		}
		return colorNames[playerNum];
	}

	public string GetColorNameByNum(int colorNum)
	{
		return colorNames[colorNum];
	}

	public string GetCostumeName(int playerNum)
	{
		return playerCostumes[playerNum].code;
	}

	/// <summary>
	/// Returns the display name of the first costume with the code, or three spaces when none
	/// matches.
	/// </summary>
	public string GetCostumeName(string code)
	{
		foreach (Costume costume in costumes)
		{
			if (costume.code == code)
			{
				return costume.name;
			}
		}
		return "   ";
	}

	/// <summary>
	/// -1 or an empty slot yields the base costume.
	/// </summary>
	public Costume GetCostume(int playerNum)
	{
		if (playerNum != -1 && playerCostumes[playerNum] != null)
		{
			return playerCostumes[playerNum];
		}
		return costumes[0];
	}

	/// <summary>
	/// Returns the first match by code whatever the skeleton, or null when nothing matches.
	/// </summary>
	public Costume GetCostume(string costumeCode)
	{
		for (int i = 0; i < costumes.Length; i++)
		{
			if (costumes[i].code == costumeCode)
			{
				return costumes[i];
			}
		}
		return null;
	}

	public Costume GetCostume(string costumeCode, bool female)
	{
		for (int i = 0; i < costumes.Length; i++)
		{
			if (costumes[i].code == costumeCode && costumes[i].femaleSkeleton == female)
			{
				return costumes[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Compares by reference and returns 0 when the slot's costume is not found in costumes.
	/// </summary>
	public int GetCostumeNum(int playerNum)
	{
		for (int i = 0; i < costumes.Length; i++)
		{
			if (playerCostumes[playerNum] == costumes[i])
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Non-character costumes report CURRENT rather than their code.
	/// </summary>
	public string GetCharacterCode(int playerNum)
	{
		Costume costume = ((playerNum != -1 && playerCostumes[playerNum] != null) ? playerCostumes[playerNum] : costumes[0]);
		if (!costume.character)
		{
			return "CURRENT";
		}
		return costume.code;
	}

	public int GetGenderSwapCostume(int costumeNum)
	{
		return genderSwapCostumes[costumeNum];
	}

	public bool GetAnyCharactersUnlocked()
	{
		return anyCharactersUnlocked;
	}

	public bool getTesting()
	{
		return testing;
	}

	public int InSelection()
	{
		return selecting;
	}

	/// <summary>
	/// The four counter RPCs adjust selecting and playersReady. The master relays each with
	/// OthersBuffered, so clients that join later replay them.
	/// </summary>
	[PunRPC]
	public void IsSelecting()
	{
		selecting++;
		if (PhotonNetwork.isMasterClient)
		{
			photonView.RPC("IsSelecting", PhotonTargets.OthersBuffered);
		}
	}

	[PunRPC]
	public void NoSelecting()
	{
		selecting--;
		if (PhotonNetwork.isMasterClient)
		{
			photonView.RPC("NoSelecting", PhotonTargets.OthersBuffered);
		}
	}

	[PunRPC]
	public void DoneSelecting()
	{
		playersReady++;
		selecting--;
		if (PhotonNetwork.isMasterClient)
		{
			photonView.RPC("DoneSelecting", PhotonTargets.OthersBuffered);
		}
	}

	[PunRPC]
	public void BackToSelecting()
	{
		selecting++;
		playersReady--;
		if (PhotonNetwork.isMasterClient)
		{
			photonView.RPC("BackToSelecting", PhotonTargets.OthersBuffered);
		}
	}

	public bool GetPlayingLastTime(int number)
	{
		return playingLastTime[number];
	}

	public bool GetReadyPlayers(int number)
	{
		return readyPlayers[number];
	}

	/// <summary>
	/// The master relays the value to the other clients.
	/// </summary>
	[PunRPC]
	public void SetReadyPlayers(int number, bool activate)
	{
		if (!InRange(number, readyPlayers.Length))
		{
			return;
		}
		readyPlayers[number] = activate;
		if (PhotonNetwork.isMasterClient)
		{
			photonView.RPC("SetReadyPlayers", PhotonTargets.Others, number, activate);
		}
	}

	/// <summary>
	/// Leaves the selection screen: returns to the menu, drops any online connection and starts
	/// transition -7 through CreateTransition, which also sets finished so the start prompt stays
	/// down.
	/// </summary>
	public void IWantOut()
	{
		gameManager.BackToMenu();
		if (NetworkManager.instance)
		{
			NetworkManager.instance.Disconnect();
		}
		CreateTransition(-7);
	}

	/// <summary>
	/// Handles at most one player's pending request per call, because setting i to 9 ends the loop.
	/// The request's costume is the last one with a stored colour, and all of that player's stored
	/// requests are cleared. A loop of up to 21 passes settles the costume while the player is in
	/// character-select state, then settles the colour. The result is stored, mirrored to other
	/// clients and approved through the player's CharacterSelect.
	/// </summary>
	public void DealWithRequests()
	{
		CharacterSelect characterSelect = null;
		for (int i = 0; i < 9; i++)
		{
			if (!hasRequested[i] || !players[i])
			{
				continue;
			}
			// In this method color holds a costume index and colourNum holds a colour.
			int color = 0;
			int colourNum = 0;
			for (int j = 0; j < costumes.Length; j++)
			{
				if (requestedColours[i][j] != -1)
				{
					color = j;
					colourNum = requestedColours[i][j];
					requestedColours[i][j] = -1;
				}
			}
			bool costumeChosen = false;
			bool done = false;
			int swappedCostume = -1;
			characterSelect = players[i].GetComponent<CharacterSelect>();
			float attempts = 0f;
			while (!done)
			{
				attempts += 1f;
				if (attempts > 20f)
				{
					done = true;
				}
				// Costume step: character costumes take colour 0, and costumes 0 and 1 clear the
				// character wish. A character costume is accepted when colour 0 is free for it and
				// it is unlocked for this player; a non-character costume is accepted when no
				// character is wanted. Offline, choosing 0 or 1 switches to the saved costume of
				// the matching skeleton, or to its gender-swap partner, with the saved colour.
				if (characterSelect && characterSelect.state == CharacterSelectStates.characterSelect && !costumeChosen)
				{
					if (costumes[color].character)
					{
						colourNum = 0;
					}
					if (color == 0 || color == 1)
					{
						wantsCharacter[i] = false;
					}
					if ((costumes[color].character && !assignedColours[colourNum][color] && !lockedForPlayer[i][color]) || (!costumes[color].character && !wantsCharacter[i]))
					{
						costumeChosen = true;
						if (color < 2 && !NetworkManager.instance)
						{
							swappedCostume = (((color == 1 && costumes[characterSelect.savedCostume].femaleSkeleton) || (color == 0 && !costumes[characterSelect.savedCostume].femaleSkeleton)) ? characterSelect.savedCostume : GetGenderSwapCostume(characterSelect.savedCostume));
							colourNum = characterSelect.savedColour;
						}
					}
					else if (lastDirection[i])
					{
						// Backwards: moves to the previous unlocked character costume, stopping at
						// index 1 at the latest. For example, starting at 5 with 4 locked and 3
						// unlocked lands on 3.
						while (true)
						{
							color--;
							if ((costumes[color].character && !lockedForPlayer[i][color]) || color == 1)
							{
								break;
							}
						}
					}
					else
					{
						// Forwards: moves to the next unlocked character costume, wrapping past
						// the end to 0, where it stops.
						while (true)
						{
							color++;
							if (color == costumes.Length)
							{
								color = 0;
							}
							if ((costumes[color].character && !lockedForPlayer[i][color]) || color == 0)
							{
								break;
							}
						}
						if (color == costumes.Length)
						{
							color = 0;
						}
					}
				}
				else if (!costumes[color].character)
				{
					// Colour step for non-character costumes. Colour 9 is accepted without
					// marking. A free colour in the skeleton's column is marked and mirrored. A
					// taken colour moves one step in the request direction, wrapping over 0 to 8:
					// forwards from 8 gives 0 and backwards from 0 gives 8.
					int skeletonIndex = (costumes[color].femaleSkeleton ? 1 : 0);
					if (colourNum == 9)
					{
						done = true;
						continue;
					}
					if (costumes[color].character || !assignedColours[colourNum][skeletonIndex])
					{
						assignedColours[colourNum][skeletonIndex] = true;
						photonView.RPC("SetAssignedColours", PhotonTargets.Others, colourNum, skeletonIndex, true);
						done = true;
						continue;
					}
					if (lastDirection[i])
					{
						colourNum--;
						if (colourNum == -1)
						{
							colourNum = 8;
						}
					}
					else
					{
						colourNum++;
						if (colourNum == 9)
						{
							colourNum = 0;
						}
					}
				}
				else
				{
					// Character costumes are marked in their own column without a further check.
					assignedColours[colourNum][color] = true;
					photonView.RPC("SetAssignedColours", PhotonTargets.Others, colourNum, color, true);
					done = true;
				}
			}
			// An offline switch to the saved costume replaces the chosen index only here, so the
			// colour marking above used the costume chosen in the loop.
			if (swappedCostume != -1)
			{
				color = swappedCostume;
			}
			playerColors[i] = colourNum;
			photonView.RPC("SetPlayerColors", PhotonTargets.Others, i, colourNum);
			playerCostumes[i] = costumes[color];
			photonView.RPC("SetAppearance", PhotonTargets.Others, i, costumes[color].code, costumes[color].femaleSkeleton);
			if (players[i] != null && players[i].GetComponent<CharacterSelect>())
			{
				players[i].GetComponent<CharacterSelect>().photonView.RPC("AppearanceApproved", PhotonTargets.AllBuffered, colourNum, color);
			}
			hasRequested[i] = false;
			i = 9;
		}
	}

	/// <summary>
	/// Gives a joining slot a random colour from 0 to 8 and costume 0 or 1. It then walks colours
	/// downwards, wrapping from 0 to 8, until one is free for that costume; if 2 is taken and 1 is
	/// free, the slot gets 1. The slot is marked ready and the JoiningPlayers display is told.
	/// </summary>
	private void PlayerJoins(int number, int nth = 0)
	{
		readyPlayers[number] = true;
		playerColors[number] = UnityEngine.Random.Range(0, 9);
		bool joined = false;
		int costumeIndex = UnityEngine.Random.Range(0, 2);
		while (!joined)
		{
			if (!assignedColours[playerColors[number]][costumeIndex])
			{
				assignedColours[playerColors[number]][costumeIndex] = true;
				joined = true;
				SetColor(number, playerColors[number]);
				SetAppearance(number, costumes[costumeIndex].code, costumes[costumeIndex].femaleSkeleton);
				if (players[number] != null && players[number].GetComponent<CharacterSelect>() != null)
				{
					players[number].GetComponent<CharacterSelect>().currentColour = requestedColours[number][costumeIndex];
				}
			}
			else
			{
				playerColors[number]--;
				if (playerColors[number] == -1)
				{
					playerColors[number] = 8;
				}
			}
		}
		GameObject joiningPlayers = GameObject.Find("JoiningPlayers");
		if (joiningPlayers != null)
		{
			joiningPlayers.GetComponent<JoiningPlayers>().Join(number);
		}
	}

	private void CreateTransition(int number)
	{
		finished = true;
		GameManager.instance.CreateTransition(number);
	}

	/// <summary>
	/// Packs flags into bits, with element i adding 2^i, so [true, false, true] gives 5.
	/// </summary>
	private int boolArrayToInt(bool[] arrayToCode)
	{
		int result = 0;
		for (int i = 0; i < arrayToCode.Length; i++)
		{
			result += (arrayToCode[i] ? ((int)Mathf.Pow(2f, i)) : 0);
		}
		return result;
	}

	/// <summary>
	/// Unpacks bits lowest first, into forcedLength flags when it is given; ShareUnlocks passes 24.
	/// For example, 5 with 24 gives true, false, true followed by 21 false.
	/// </summary>
	private bool[] intToBoolArray(int intToUncode, int forcedLength = 0)
	{
		int remaining = intToUncode;
		int length = Mathf.CeilToInt(Mathf.Log(intToUncode, 2f));
		if (forcedLength > 0)
		{
			length = forcedLength;
		}
		bool[] bits = new bool[length];
		for (int i = 0; i < length; i++)
		{
			bits[i] = remaining % 2 == 1;
			remaining /= 2;
		}
		return bits;
	}

	/// <summary>
	/// Packs the locked flags of the 24 costumes starting at number*24 into an int, counting
	/// indexes past the costume list as unlocked. For number 1 with costumes 24 and 26 locked, the
	/// result is 5. The flags read are the local costumes' locked states.
	/// </summary>
	private int GetUnlocks(int playerNum, int number)
	{
		int offset = number * 24;
		bool[] locks = new bool[24];
		for (int i = 0; i < 24; i++)
		{
			if (costumes.Length > i + offset)
			{
				locks[i] = costumes[i + offset].locked;
			}
			else
			{
				locks[i] = false;
			}
		}
		return boolArrayToInt(locks);
	}

	/// <summary>
	/// For a slot this client controls, codes that differ from its own cause it to rebroadcast its
	/// own codes, so the other clients take on the owner's state. For any other slot, the three
	/// codes are unpacked into that slot's lock flags, 24 costumes each, covering up to 72
	/// costumes.
	/// </summary>
	[PunRPC]
	public void ShareUnlocks(int playerNum, int code1, int code2, int code3)
	{
		if (!InRange(playerNum, lockedForPlayer.Length) || lockedForPlayer[playerNum] == null)
		{
			return;
		}
		if (NetworkManager.playersIControl[playerNum])
		{
			if (code1 != lockedCode1 || code2 != lockedCode2 || code3 != lockedCode3)
			{
				photonView.RPC("ShareUnlocks", PhotonTargets.OthersBuffered, playerNum, lockedCode1, lockedCode2, lockedCode3);
			}
			return;
		}
		bool[] bits1 = intToBoolArray(code1, 24);
		bool[] bits2 = intToBoolArray(code2, 24);
		bool[] bits3 = intToBoolArray(code3, 24);
		for (int i = 0; i < 24; i++)
		{
			if (i < lockedForPlayer[playerNum].Length)
			{
				lockedForPlayer[playerNum][i] = bits1[i];
			}
			if (i + 24 < lockedForPlayer[playerNum].Length)
			{
				lockedForPlayer[playerNum][i + 24] = bits2[i];
			}
			if (i + 48 < lockedForPlayer[playerNum].Length)
			{
				lockedForPlayer[playerNum][i + 48] = bits3[i];
			}
		}
	}

	/// <summary>
	/// Ignored until Initialize has allocated the rows, and for indexes outside them.
	/// </summary>
	[PunRPC]
	private void SetAssignedColours(int colour, int costume, bool value)
	{
		if (startedToInitialize && InRange(colour, assignedColours.Length) && assignedColours[colour] != null && InRange(costume, assignedColours[colour].Length))
		{
			assignedColours[colour][costume] = value;
		}
	}

	/// <summary>
	/// Ignored until initialization finishes, and for values outside -1 to 9.
	/// </summary>
	[PunRPC]
	private void SetPlayerColors(int playerNumber, int value)
	{
		if (initialized && InRange(playerNumber, playerColors.Length) && value >= -1 && value < colorNames.Length)
		{
			playerColors[playerNumber] = value;
		}
	}

	/// <summary>
	/// Non-master clients request this from Initialize; the work runs in a coroutine.
	/// </summary>
	[PunRPC]
	private void SendEverything()
	{
		StartCoroutine(SendEverything2());
	}

	/// <summary>
	/// Master only. Runs one full state resend at a time: a second caller waits in 0.5 s steps
	/// while a resend is in progress, and after more than 10 s it clears the flag and goes ahead.
	/// Before each step it stops if the connection, NetworkManager or level index 3 is gone.
	/// </summary>
	private IEnumerator SendEverything2()
	{
		UnityEngine.Random.Range(0, 9999);
		if (!PhotonNetwork.isMasterClient)
		{
			yield break;
		}
		float waitedSeconds = 0f;
		while (sendingEverything)
		{
			yield return new WaitForSeconds(0.5f);
			waitedSeconds += 0.5f;
			if (waitedSeconds > 10f)
			{
				sendingEverything = false;
			}
			if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != 3)
			{
				yield break;
			}
		}
		sendingEverything = true;
		yield return new WaitForSeconds(0.1f);
		if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != 3)
		{
			yield break;
		}
		// A running countdown gains waitTimerExtraSeconds, capped at waitTimerSeconds: with 30 and
		// 5, a timer of 12 becomes 17 and one of 28 becomes 30. The value is sent to others even
		// when it is infinite.
		if (onlineTimer != float.PositiveInfinity)
		{
			onlineTimer = Mathf.Min(NetworkManager.instance.waitTimerSeconds, onlineTimer + NetworkManager.instance.waitTimerExtraSeconds);
		}
		photonView.RPC("UpdateTime", PhotonTargets.Others, onlineTimer);
		GameManager.instance.SendGameMode();
		if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != 3)
		{
			yield break;
		}
		for (int i = 0; i < 9; i++)
		{
			if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != 3)
			{
				yield break;
			}
			// Sends are spaced 0.05 s apart. Each joined player's colour row of assignedColours is
			// sent; colour 9 has no row.
			if (players[i] != null && players[i].GetComponent<CharacterSelect>() && players[i].GetComponent<CharacterSelect>().state != CharacterSelectStates.inactive)
			{
				yield return new WaitForSeconds(0.05f);
				if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != 3)
				{
					yield break;
				}
				photonView.RPC("SetPlayerColors", PhotonTargets.Others, i, playerColors[i]);
				yield return new WaitForSeconds(0.05f);
				photonView.RPC("SetAppearance", PhotonTargets.Others, i, playerCostumes[i].code, playerCostumes[i].femaleSkeleton);
				yield return new WaitForSeconds(0.05f);
				photonView.RPC("SetReadyPlayers", PhotonTargets.Others, i, readyPlayers[i]);
				yield return new WaitForSeconds(0.05f);
				if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != 3)
				{
					yield break;
				}
				for (int j = 0; j < costumes.Length && InRange(playerColors[i], assignedColours.Length); j++)
				{
					if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != 3)
					{
						yield break;
					}
					photonView.RPC("SetAssignedColours", PhotonTargets.Others, playerColors[i], j, assignedColours[playerColors[i]][j]);
				}
			}
			// Players in the game are added to the lists again locally and through a buffered RPC
			// to other clients.
			if (NetworkManager.playersInGame[i])
			{
				Debug.Log("Calling AddPlayerToLists with parameters: " + i + ", " + 0 + ", " + NetworkManager.playersControl[i] + "; from CM.SendEverything2");
				NetworkManager.instance.AddPlayerToLists(i, NetworkManager.playersControl[i], NetworkManager.playerNames[i], 0);
				NetworkManager.instance.photonView.RPC("AddPlayerToLists", PhotonTargets.OthersBuffered, i, NetworkManager.playersControl[i], NetworkManager.playerNames[i], 0);
			}
		}
		if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != 3)
		{
			yield break;
		}
		// Next, each CharacterSelect's state and approved appearance is repeated to the other
		// clients, and finally each in-game player's unlock codes are sent.
		CharacterSelect characterSelect = null;
		for (int k = 0; k < 9; k++)
		{
			if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != 3)
			{
				yield break;
			}
			if (players[k] != null && players[k].GetComponent<CharacterSelect>())
			{
				characterSelect = players[k].GetComponent<CharacterSelect>();
				characterSelect.photonView.RPC("UpdateState", PhotonTargets.Others, (int)characterSelect.state);
				characterSelect.photonView.RPC("AppearanceApproved", PhotonTargets.Others, characterSelect.currentColour, characterSelect.currentCostume);
			}
		}
		if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != 3)
		{
			yield break;
		}
		int code = 0;
		int code2 = 0;
		int code3 = 0;
		for (int l = 0; l < 9; l++)
		{
			if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != 3)
			{
				yield break;
			}
			if (NetworkManager.playersInGame[l])
			{
				code = GetUnlocks(l, 0);
				code2 = GetUnlocks(l, 1);
				code3 = GetUnlocks(l, 2);
				photonView.RPC("ShareUnlocks", PhotonTargets.OthersBuffered, l, code, code2, code3);
			}
		}
		sendingEverything = false;
		FPSDisplay.counter--;
	}
}
