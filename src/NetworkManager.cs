/*
 * Runs online play through Photon: it connects, finds or creates a room in the "runbow" lobby, and
 * keeps nine shared player slots in step across clients through RPCs. The static instance is set
 * only once a room is joined or created, and it is cleared on a room change or a disconnect, so
 * most per-frame logic treats it as the "in an online room" flag. A connection goes Connect,
 * OnConnectedToMaster, JoinLobby, OnReceivedRoomListUpdate, then CreateRoom or SearchRoom, and
 * finally OnJoinedRoom, where the master fills its own slots and every other client asks the
 * master for slots. The master client checks the slots against the Photon player list and copies
 * the head count into the room properties "players" and "maxp", which random joins filter on.
 * Update also runs the disconnect prompt, the hold-back-to-leave gesture, the connection timeouts
 * and the error banner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

using ExitGames.Client.Photon;

using Extensions = ExitGames.Client.Photon.Extensions;
using Hashtable = ExitGames.Client.Photon.Hashtable;

using Steamworks;

public class NetworkManager : MonoBehaviour
{
	/// <summary>
	/// Non-null only while this client is in an online room; set in OnJoinedRoom and OnCreatedRoom,
	/// cleared in ChangeRoom and OnDisconnectedFromPhoton.
	/// </summary>
	public static NetworkManager instance;

	/// <summary>
	/// The slot arrays below are all indexed 0 to 8. The control flags start true so offline play
	/// owns every slot; OnConnectedToMaster clears them online and OnDisconnectedFromPhoton
	/// restores them.
	/// </summary>
	public static bool[] playersIControl = { true, true, true, true, true, true, true, true, true };
	public static bool[] slotsIControl = { true, true, true, true, true, true, true, true, true };
	/// <summary>
	/// Holds the Photon player ID that owns each slot, or -1 when the slot is free.
	/// </summary>
	public static int[] playersControl = { -1, -1, -1, -1, -1, -1, -1, -1, -1 };	// Who knows if this is my player, belongs to another player, or doesn't matter
	public static bool[] playersInGame = new bool[9];
	public static string[] playerNames = { "", "", "", "", "", "", "", "", "" };
	/// <summary>
	/// Kept in step by the master through the buffered SyncPlayerCount RPC.
	/// </summary>
	public static int numberOfPlayers = 9;

	public static bool tryingToConnect;
	public static bool disconnecting;
	/// <summary>
	/// Set while a connection handshake is pending; Update times it out after 11 seconds.
	/// </summary>
	public static bool waiting;

	public float waitTimerSeconds;
	public float waitTimerExtraSeconds;

	public float pressBackToDisconnectSeconds;
	public float errorMessageSeconds;

	public int passwordLength;
	public int runLevels;
	public int kingLevels;
	public int arenaLevels;

	public int myLobbyType;
	public int myGameMode;
	public int localPlayersNum;

	public bool publicGame;
	public bool host;
	public static bool joinedThroughSteam = false;
	public static bool joinedThroughPhoton = false;

	public string myName = "";

	public Renderer[] disconnectRenderers;

	public LocalizedText errorMessageText;
	public SpriteRenderer errorMessageSprite;
	public SpriteRenderer errorMessageBackground;

	public MeshRenderer passwordText;
	public SpriteRenderer passwordSprite;
	public SpriteRenderer passwordBackground;

	public MenuObjectRunbow goBackToMainMenu;
	public MenuObjectRunbow goBackToOnlineMenu;
	public MenuObjectRunbow goBackToCharacterSelect;
	public MenuObjectNetwork goToANewRoom;

	public PhotonView photonView;

	private string myPassword;
	public string log;
	private GUIStyle logGuiStyle = new GUIStyle();
	private int ping;
	
	private TextMesh editorKeyboard;
	private TextMesh[] keyTexts;
	private int[] keyNums;
	private int selectedKey;
	private string keyboardText;
	private float pressingBackTime;
	private bool askingWhetherToDisconnect;
	private float errorMessageTime;
	private Animator holdB;
	
	/// <summary>
	/// Shared timeout counter for waiting, tryingToConnect and disconnecting; it resets to zero
	/// whenever none of them is set.
	/// </summary>
	private float waitingTime;
	/// <summary>
	/// Makes Update send the player back to the online menu once no level transition is running;
	/// the Photon callbacks also check it to ignore late events after leaving.
	/// </summary>
	private bool getOut;
	private bool failedToConnect;

	public static string clientId = "PLAYFAB_TITLE_ID";	// Playfab Title ID
	public static int tokenReusableRangeInSeconds = 86400; // 60 * 60 * 24 = 24 hours
	private TypedLobby myLobby;
    /// <summary>
    /// Set by OnJoinedLobby so that only the first room list update after joining the lobby starts
    /// a create or search.
    /// </summary>
    private bool justJoinedALobby;
	/// <summary>
	/// The "maxp" value the next random join asks for; TryToJoinRandom raises it by one after each
	/// failed attempt.
	/// </summary>
	private int randomJoinNum;
	private bool changingRoom;
	private float checkPlayersCounter;
	private float checkPingCounter;

	private int myID;
	private int masterID;

	private int whoPaused = -1;
	
	private MenuObjectNetwork mySummoner;

	public static string serverToken;
	private string[] tokenKeys;
	private bool noMoreTokens;

	private NetworkSteam networkSteam;

	public bool touchBackStart;
	public bool touchBack;
	public bool touchBackEnd;

	/// <summary>
	/// Persists across scenes and starts in Photon offline mode, so local play still gets a room
	/// (see OnConnectedToMaster). The Steam persona name is used only when Steam initialised;
	/// otherwise myName stays empty.
	/// </summary>
	void Start ()
	{
		DontDestroyOnLoad(gameObject);
		photonView = PhotonView.Get(this);

		PhotonNetwork.offlineMode = true;

		networkSteam = GetComponent<NetworkSteam>();

		if (SteamManager.Initialized)
		{
			myName = SteamFriends.GetPersonaName();
		}
	}

	void Update ()
	{
		if (instance && GameManager.instance.gameMode == 5)
		{
			Time.timeScale = 0.01f;

			for (int i = 0; i < 4; i++)
			{
				GameManager.instance.colorSet[i] = Color.red;
			}

			foreach (ColourSet cs in GameManager.instance.colourPalettes)
			{
				for (int i = 0; i < 4; i++)
				{
					cs.colours[i] = Color.red;
				}
			}
		}

		if (Camera.main)
		{
			transform.position = Camera.main.transform.position + Vector3.forward * 10f;
		}

		// Level 3 supports a hold-back-to-leave gesture. Touch input mirrors the three button
		// phases with touchBackStart, touchBack and touchBackEnd; starting a touch hold moves the
		// state from Start to the held flag.
		if (instance && Application.loadedLevel == 3)
		{
			if (InputParser.GetMenuBackDown(false) || touchBackStart)
			{
				Debug.Log("Start hold");
				if (GameObject.Find("HoldB"))
				{
					holdB = GameObject.Find("HoldB").GetComponent<Animator>();
				}
				if (holdB)
				{
					holdB.SetBool("holdingB", true);
				}
				pressingBackTime = 0f;
				if (touchBackStart)
				{
					touchBack = true;
				}
			}
		}

		if (instance && Application.loadedLevel == 3)
		{
			if (InputParser.GetMenuBack(false) || touchBack)
			{
				Debug.Log("Holding");
				// Counts hold time; once it reaches pressBackToDisconnectSeconds, the branch
				// further down disconnects.
				pressingBackTime += Time.deltaTime;
				if (touchBack)
				{
					touchBackStart = false;
				}
			}
		}

		if (instance && Application.loadedLevel == 3)
		{
			if (InputParser.GetMenuBackUp(false) || touchBackEnd)
			{
				Debug.Log("End hold");
				if (holdB)
				{
					holdB.SetBool("holdingB", false);
				}
				pressingBackTime = 0f;
				if (touchBackEnd)
				{
					touchBack = false;
				}
				touchBackEnd = false;
			}
		}
		
		// Waits until no LevelTransition exists before navigating, and stops once the online menu
		// or level 2 is reached, so the back navigation fires only once per arrival.
		if (getOut && LevelTransition.instance == null)
		{
			if (Application.loadedLevel == GameManager.instance.onlineMenuNumber || Application.loadedLevel == 2)
			{
				getOut = false;
			}
			else
			{
				GameManager.instance.GoingBackInMenus();
				goBackToOnlineMenu.UnTrigger();
				goBackToOnlineMenu.ActivateByForce();
			}
		}
		
		if (instance)
		{
			int pause = InputParser.GetPause(true);
			// Opens the disconnect prompt from the game settings screen, the standings screen, or
			// any gameplay level between randomRunEasyLow and randomKothRangeHigh (pause or keypad
			// 5). The renderers move to layer 11 when a VictoryScreen is present and to layer 0
			// otherwise.
			if ((Application.loadedLevel == GameManager.instance.gameSettingsNumber && InputParser.GetMenuBackDown(false)) ||
				(Application.loadedLevel == GameManager.instance.victoryScreenNumber && InputParser.GetMenuBackDown(false)) ||		// Standings screen
				(Application.loadedLevel >= GameManager.instance.randomRunEasyLow && Application.loadedLevel <= GameManager.instance.randomKothRangeHigh &&
				((pause != -1) || Input.GetKeyDown(KeyCode.Keypad5)) && !askingWhetherToDisconnect))
			{
				pressingBackTime = 0f;
				touchBackStart = false;
				touchBack = false;
				touchBackEnd = false;
				askingWhetherToDisconnect = true;
				for (int i = 0; i < disconnectRenderers.Length; i++)
				{
					disconnectRenderers[i].enabled = true;
					disconnectRenderers[i].gameObject.layer = FindObjectOfType<VictoryScreen>() ? 11 : 0;
				}
				InputParser.pause = true;
			}
			else if (askingWhetherToDisconnect && (InputParser.GetMenuBackDown(true) || (pause != -1)))
			{
				DontDisconnect();
			}
			else if (askingWhetherToDisconnect && InputParser.GetJumpDown(true) && LevelTransition.instance == null)
			{
				DontDisconnect();
				Disconnect();
			}
			else if (Application.loadedLevel == 3 && pressingBackTime >= pressBackToDisconnectSeconds)
			{
				pressingBackTime = 0f;
				touchBackStart = false;
				touchBack = false;
				touchBackEnd = false;
				DontDisconnect();
				Disconnect();
			}
		}

		// Before any gameplay level, sitting connected for more than 1800 seconds (30 minutes)
		// since the last level load forces a disconnect.
		if (instance && Application.loadedLevel < GameManager.instance.randomRunEasyLow && Time.timeSinceLevelLoad > 1800f)
		{
			GameManager.instance.SetErrorMessage("connected without playing for too long");
			Disconnect();
		}

		// While waiting, joining a room (instance set) ends the wait; otherwise 11 seconds without
		// a room counts as a failed connection.
		if (waiting)
		{
			if (instance)
			{
				waiting = false;
				waitingTime = 0f;
			}
			else
			{
				waitingTime += Time.deltaTime;
				if (waitingTime > 11f)
				{
					waiting = false;
					waitingTime = 0f;
					GameManager.instance.SetErrorMessage("connection failed");
					Disconnect();
				}
			}
		}
		else if (tryingToConnect || disconnecting)
		{
			waitingTime += Time.deltaTime;
			if (waitingTime > 11f)
			{
				waitingTime = 0f;
				GameManager.instance.SetErrorMessage("connection failed");
				tryingToConnect = false;
				disconnecting = false;
				if (instance)
				{
					Disconnect();
				}
				GameManager.instance.GoingBackInMenus();
				goBackToOnlineMenu.UnTrigger();
				goBackToOnlineMenu.ActivateByForce();
			}
		}
		else
		{
			waitingTime = 0f;
		}

		// errorMessageTime is zero when no banner shows; DisplayError starts it at one frame's
		// deltaTime so it counts up here until errorMessageSeconds and then hides the banner.
		if (errorMessageTime > 0f)
		{
			if (errorMessageTime >= errorMessageSeconds)
			{
				errorMessageSprite.enabled = false;
				errorMessageBackground.enabled = false;
				errorMessageText.Write("", false, Language.none);
				errorMessageTime = 0f;
				InputParser.pause = false;
			}
			else
			{
				errorMessageTime += Time.deltaTime;
			}
		}
		
		// Follows Photon's master client with the host flag, but not during a room change, a wait,
		// a connection attempt or on the victory screen. A new host on level 3 sends a buffered
		// HostChange so every CharacterSelect asks again.
		if (instance && !changingRoom && !waiting && !tryingToConnect && Application.loadedLevel != GameManager.instance.victoryScreenNumber)
		{
			if(PhotonNetwork.isMasterClient && !host)
			{
				host = true;
				if (Application.loadedLevel == 3)
				{
					photonView.RPC("HostChange", PhotonTargets.AllBuffered);
				}
			}
			else if (!PhotonNetwork.isMasterClient && host)
			{
				host = false;
			}
		}

		// Every 2 seconds the master frees any slot whose owner ID no longer appears in the Photon
		// player list, and tells the other clients to do the same.
		if (instance)
		{
			checkPlayersCounter += Time.deltaTime;
			if (checkPlayersCounter > 2f && PhotonNetwork.isMasterClient && !FindObjectOfType<LevelTransition>())
			{
				checkPlayersCounter = 0f;
				bool removedSomeone = false;
				bool[] available = new bool[9];
				foreach (PhotonPlayer pl in PhotonNetwork.playerList)
				{
					for (int i = 0; i < 9; i++)
					{
						if (pl.ID == playersControl[i])
						{
							available[i] = true;
						}
					}
				}

				for (int i = 0; i < 9; i++)
				{
					if (!available[i])
					{
						if (playersInGame[i])
						{
							removedSomeone = true;
							RemovePlayerFromLists(i);
							photonView.RPC("RemovePlayerFromLists", PhotonTargets.Others, i);
						}
					}
				}

				if (removedSomeone && !waiting && !changingRoom && FindObjectOfType<VictoryScreen>() == null)
				{
					numberOfPlayers = 0;
					for (int i = 0; i < 9; i++)
					{
						if (playersInGame[i])
						{
							numberOfPlayers++;
						}
					}
					photonView.RPC("SyncPlayerCount", PhotonTargets.OthersBuffered, numberOfPlayers);

					// Game modes 2 and 3 need at least two players once past level 3; below that
					// the match is abandoned.
					if ((GameManager.instance.gameMode == 2 || GameManager.instance.gameMode == 3))
					{
						if (numberOfPlayers < 2 && Application.loadedLevel > 3)
						{
							GameManager.instance.SetErrorMessage("too many players disconnected");
							Disconnect();
						}
					}


					if (PhotonNetwork.room != null)
					{
						Hashtable prop = PhotonNetwork.room.customProperties;
						if (prop != null)
						{
							if (prop["players"] != null)
							{
								// "maxp" advertises the free slots, capped at 4: with 6 players it
								// becomes min(4, 9 - 6) = 3. Random joins match on this value.
								Hashtable customRoomProperties = new Hashtable()
							{
								{ "players", numberOfPlayers },
								{ "maxp", Mathf.Min(4, 9 - numberOfPlayers) },
							};
								if (customRoomProperties != null)
								{
									prop.Merge(customRoomProperties);
									PhotonNetwork.room.SetCustomProperties(prop);
								}

							}
						}
					}
				}
			}
		}
	}

	void OnLevelWasLoaded(int level)
	{
		// Leaving the connection flow to any scene other than level 3, "Loading" or a name
		// containing "BH" cancels the pending connection flag.
		if (Application.loadedLevel != 3 && Application.loadedLevelName != "Loading" && !Application.loadedLevelName.Contains("BH"))
		{
			tryingToConnect = false;
		}
		// Each new scene hides the disconnect prompt and the error banner and releases the input
		// pause, so none of them carries over from the last scene.
		if (instance)
		{
			waitingTime = 0f;
			for (int i = 0; i < disconnectRenderers.Length; i++)
			{
				disconnectRenderers[i].enabled = false;
			}
			askingWhetherToDisconnect = false;
			errorMessageSprite.enabled = false;
			errorMessageBackground.enabled = false;
			errorMessageText.Write("", false, Language.none);
			errorMessageTime = 0f;
			pressingBackTime = 0f;
			InputParser.pause = false;

			if (PhotonNetwork.isMasterClient)
			{
				numberOfPlayers = 0;
				for (int i = 0; i < 9; i++)
				{
					if (playersInGame[i])
					{
						numberOfPlayers++;
					}
				}
				photonView.RPC("SyncPlayerCount", PhotonTargets.OthersBuffered, numberOfPlayers);
			}

			// Runs the same slot check as the 2-second check in Update, right after a load, unless
			// a disconnect or a level transition is under way.
			if (masterID == myID && !disconnecting && !FindObjectOfType<LevelTransition>())
			{
				bool removedSomeone = false;
				bool[] available = new bool[9];
				foreach (PhotonPlayer pl in PhotonNetwork.playerList)
				{
					for (int i = 0; i < 9; i++)
					{
						if (pl.ID == playersControl[i])
						{
							available[i] = true;
						}
					}
				}

				for (int i = 0; i < 9; i++)
				{
					if (!available[i])
					{
						if (playersInGame[i])
						{
							removedSomeone = true;
							RemovePlayerFromLists(i);
							photonView.RPC("RemovePlayerFromLists", PhotonTargets.Others, i);
						}
					}
				}

				if (removedSomeone && !waiting && !changingRoom && FindObjectOfType<VictoryScreen>() == null)
				{
					numberOfPlayers = 0;
					for (int i = 0; i < 9; i++)
					{
						if (playersInGame[i])
						{
							numberOfPlayers++;
						}
					}
					photonView.RPC("SyncPlayerCount", PhotonTargets.OthersBuffered, numberOfPlayers);

					if ((GameManager.instance.gameMode == 2 || GameManager.instance.gameMode == 3) && (numberOfPlayers < 2 && Application.loadedLevel > 3))
					{
						GameManager.instance.SetErrorMessage("too many players disconnected");
						Disconnect();
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < disconnectRenderers.Length; i++)
			{
				disconnectRenderers[i].enabled = false;
			}
			// When offline with a connection requested, the connect starts after the scene has
			// loaded rather than from the "Loading" scene.
			if (tryingToConnect && PhotonNetwork.offlineMode && Application.loadedLevelName != "Loading")
			{
				Connect();
			}
		}
		DisplayError();

		// Four seconds after a level starts while online, the LevelManager's auto-scroll is
		// triggered (see TriggerAutoScroll).
		if (instance && GameManager.instance.IsAGameRunning())
		{
			StartCoroutine(TriggerAutoScroll());
		}
	}

	/// <summary>
	/// Disables automatic lobby joining so that OnConnectedToMaster joins the "runbow" typed lobby
	/// itself; the summoner is stored for later menu callbacks.
	/// </summary>
	public void Connect(MenuObjectNetwork summoner = null)
	{
		waiting = false;
		mySummoner = summoner;
		InputParser.pause = true;
		tryingToConnect = true;
		PhotonNetwork.offlineMode = false;
		PhotonNetwork.autoJoinLobby = false;
		PhotonNetwork.ConnectUsingSettings("0.0");
	}

	/// <summary>
	/// Clears the join-source and presence state. It releases this client's share of the room's
	/// "players" count and asks the master to free its slots before dropping the Photon connection;
	/// both steps are skipped when the current error is "connection failed".
	/// OnDisconnectedFromPhoton finishes the reset.
	/// </summary>
	public void Disconnect()
	{
		getOut = true;
		waiting = false;
		joinedThroughPhoton = false;
		joinedThroughSteam = false;
		disconnecting = true;
		if (EOSManager.epicEnabled)
		{
			EOSPresenceManager.ClearOnlinePresence();
		}
		if (PhotonNetwork.room != null && GameManager.instance.GetErrorMessage() != "connection failed")
		{
			Leave(localPlayersNum);
			photonView.RPC("LeaveRoom", PhotonTargets.MasterClient, myID);
		}
		PhotonNetwork.Disconnect();
	}

	public void Open()
	{
		PhotonNetwork.room.open = true;
	}

	public void Close()
	{
		// Every client leaves the Steam lobby, then the Photon room stops accepting joins.
		photonView.RPC("CloseSteamLobby", PhotonTargets.All);
		PhotonNetwork.room.open = false;		
	}

	/// <summary>
	/// A non-master adds its local player count to the room's "players" property. If that would
	/// pass 9 (for example 7 + 3 = 10), it runs SorryButGTFO on itself and leaves.
	/// </summary>
	public void Join(int joiningPlayersNum)
	{
		if (!PhotonNetwork.isMasterClient)
		{
			if ((int)PhotonNetwork.room.customProperties["players"] + localPlayersNum <= 9)
			{
				Hashtable prop = PhotonNetwork.room.customProperties;
				Hashtable customRoomProperties = new Hashtable()
							{
								{ "players", (int)prop["players"] + localPlayersNum },
								{ "maxp", Mathf.Min(4, 9 - (int)prop["players"] - localPlayersNum) },
							};
				prop.Merge(customRoomProperties);
				PhotonNetwork.room.SetCustomProperties(prop);
			}
			else
			{
				SorryButGTFO(myID);
			}
		}
	}

	/// <summary>
	/// Subtracts this client's local players from "players" and widens "maxp" again; for example, 5
	/// players with 2 leaving gives players 3 and maxp min(4, 9 - 5 + 2) = 4.
	/// </summary>
	public void Leave(int leavingPlayersNum)
	{
		if (PhotonNetwork.room != null)
		{
			if (instance)
			{
				Hashtable prop = PhotonNetwork.room.customProperties;
				if (prop != null)
				{
					if (prop["players"] != null)
					{
						Hashtable customRoomProperties = new Hashtable()
							{
								{ "players", (int)prop["players"] - localPlayersNum },
								{ "maxp", Mathf.Min(4, 9 - (int)prop["players"] + localPlayersNum) },
							};
						if (customRoomProperties != null)
						{
							prop.Merge(customRoomProperties);
							PhotonNetwork.room.SetCustomProperties(prop);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds the join password from the digit objects, where slot n adds digit × 10^n. Leading
	/// zeros are lost by the number, so they are added back for slots 3, 2 and 1 in turn: digits
	/// 0,0,4,7 give 47, then "047", then "0047". zeroesBefore assumes slots 0 to 3.
	/// </summary>
	public void Keyboard(MenuObjectNetwork summoner)
	{
		myPassword = "";
		InputParser.pause = true;
		mySummoner = summoner;
		float inputtedNumber = 0;
		bool[] zeroesBefore = new bool[4];
		MenuObjectPassword[] mops = FindObjectsOfType<MenuObjectPassword>();
		foreach (MenuObjectPassword mop in mops)
		{
			inputtedNumber += mop.GetNumber() * Mathf.Pow(10, mop.slotNumber);
			if (mop.GetNumber() == 0)
			{
				zeroesBefore[mop.slotNumber] = true;
			}
		}
		myPassword = inputtedNumber.ToString();
		if (zeroesBefore[3])
		{
			myPassword = "0" + myPassword;
			if (zeroesBefore[2])
			{
				myPassword = "0" + myPassword;
				if (zeroesBefore[1])
				{
					myPassword = "0" + myPassword;
				}
			}
		}
		Debug.Log("Password is " + myPassword);
		mySummoner.ConnectSucceeded();

	}

	/// <summary>
	/// As an RPC it switches the room group to a private game under a new password. The master
	/// makes the password and forwards it, and non-masters wait 2 seconds before leaving, so the
	/// master's new room is created first. Every client then rejoins through ChangeRoom.
	/// </summary>
	[PunRPC]
	public void PrivateGame(string newPassword = "")
	{
		publicGame = false;
		myLobbyType = 0;
		if (instance)
		{
			if (PhotonNetwork.isMasterClient)
			{
				myPassword = "";
				myPassword = CreatePassword();
				photonView.RPC("PrivateGame", PhotonTargets.Others, myPassword);
			}
			else
			{
				Debug.Log("Searching for a private game. Password is " + myPassword);
				myPassword = newPassword;
			}
			StartCoroutine(ChangeRoom(!PhotonNetwork.isMasterClient));
		}
	}

	/// <summary>
	/// Only the master rewrites the room's "mode" property to the lobby name for the current game
	/// mode and repeats the call on the others; non-masters only update their local flags.
	/// </summary>
	[PunRPC]
	public void PublicGame()
	{
		publicGame = true;
		myLobbyType = myGameMode;
		if (instance && PhotonNetwork.isMasterClient)
		{
			Hashtable prop = PhotonNetwork.room.customProperties;
			Hashtable customRoomProperties = new Hashtable()
			{
				{ "mode", LobbyName(myLobbyType)},
			};
			prop.Merge(customRoomProperties);
			PhotonNetwork.room.SetCustomProperties(prop);
			photonView.RPC("PublicGame", PhotonTargets.Others);
		}
	}


	/// <summary>
	/// Sets this client up as a single local non-host player and moves it to the room named by the
	/// given password; lobby type 0 means private.
	/// </summary>
	public void JoinSteamGame(string steamPassword, int lobbyType)
	{
		Debug.Log("Join Steam Game. Password: " + steamPassword);
		host = false;
		localPlayersNum = 1;
		myPassword = steamPassword;
		publicGame = lobbyType != 0;
		myLobbyType = lobbyType;
		myGameMode = lobbyType;
		StartCoroutine(ChangeRoom(false));
	}

	public void JoinEpicGame(string gamePassword, int lobbyType)
	{
		Debug.Log("Join EPIC Game. Password: " + gamePassword);
		host = false;
		localPlayersNum = 1;
		myPassword = gamePassword;
		publicGame = lobbyType != 0;
		myLobbyType = lobbyType;
		myGameMode = lobbyType;
		StartCoroutine(ChangeRoom(false));
	}

	/// <summary>
	/// Like PrivateGame, but keeps the group public and uses a password twice passwordLength long
	/// (see CreatePassword).
	/// </summary>
	[PunRPC]
	public void KeepPublicGame(string newPassword = "")
	{
		publicGame = true;
		myLobbyType = myGameMode;
		if (instance)
		{
			if (PhotonNetwork.isMasterClient)
			{
				myPassword = "";
				myPassword = CreatePassword(true);
				photonView.RPC("KeepPublicGame", PhotonTargets.Others, myPassword);
			}
			else
			{
				myPassword = newPassword;
			}
			StartCoroutine(ChangeRoom(!PhotonNetwork.isMasterClient));
		}
	}

	public int getID()
	{
		return myID;
	}

	public string getPassword()
	{
		return myPassword;
	}

	/// <summary>
	/// Closes the disconnect prompt; PlayerInput.noTaunting is set to 3 as the prompt closes.
	/// </summary>
	public void DontDisconnect()
	{
		for (int i = 0; i < disconnectRenderers.Length; i++)
		{
			disconnectRenderers[i].enabled = false;
		}
		askingWhetherToDisconnect = false;
		InputParser.pause = false;
		PlayerInput.noTaunting = 3;
	}

	/// <summary>
	/// Clears instance and marks a connection attempt, then leaves the Photon room and triggers the
	/// goToANewRoom menu object. An optional 2-second delay comes first.
	/// </summary>
	public IEnumerator ChangeRoom(bool wait = false)
	{
		if (wait)
		{
			yield return new WaitForSeconds(2f);
		}
		instance = null;
		tryingToConnect = true;
		waiting = false;
		changingRoom = true;
		Debug.Log("ChangeRoom called");
		PhotonNetwork.LeaveRoom(true);

		goToANewRoom.ActivateByForce();
	}

	void JoinLobby()
	{
		myLobby = new TypedLobby("runbow", LobbyType.Default);
		PhotonNetwork.JoinLobby(myLobby);
	}

	/// <summary>
	/// Creates a room named after the password, so private clients find it by name. A password that
	/// is not exactly 4 characters is replaced: public games use an empty name and private ones get
	/// a fresh password. "mode", "maxp" and "players" are exposed to the lobby for filtering, and
	/// the cap of 9 matches the nine slots.
	/// </summary>
	void CreateRoom()
    {
		joinedThroughPhoton = false;
		joinedThroughSteam = false;

		if(myPassword == null || myPassword.Length != 4)
		{
			myPassword = publicGame ? "" : CreatePassword();
		}
		string[] lobbyProperties = new string[] { "mode", "maxp", "players" };
		Hashtable customRoomProperties = new Hashtable()
		{
			{ "mode", LobbyName(myLobbyType)},
			{ "maxp", 4},
			{ "players", localPlayersNum},
		};
		RoomOptions options = new RoomOptions()
		{
			customRoomPropertiesForLobby = lobbyProperties,
			customRoomProperties = customRoomProperties,
			maxPlayers = 9,
			isVisible = true,
			isOpen = true
		};

		myLobby = new TypedLobby("runbow", LobbyType.Default);

		PhotonNetwork.CreateRoom(myPassword, options, myLobby);
	}

	/// <summary>
	/// Polls the room list up to 10 times, 0.5 seconds apart, which is about 5 seconds. Public
	/// games stop at once and hand off to TryToJoinRandom. Private games look for a room named
	/// myPassword and join only if its "players" plus our local players stays within 9.
	/// </summary>
	IEnumerator SearchRoom()
	{
		int i = 0;
		string newErrorMessage = "room full or unavailable";
		bool found = false;
		bool tooManyPlayers = false;
		while (i < 10 && !found)
		{
			yield return new WaitForSeconds(0.5f);
			i++;
			if (publicGame)
			{
				found = true;
				randomJoinNum = localPlayersNum;
				TryToJoinRandom();
			}
			else
			{
				foreach (RoomInfo r in PhotonNetwork.GetRoomList())
				{
					if (r.name == myPassword)
					{
						found = true;
						if ((int)r.customProperties["players"] + localPlayersNum <= 9)
						{
							PhotonNetwork.JoinRoom(myPassword);
						}
						else
						{
							tooManyPlayers = true;
						}
					}
				}
			}
		}
		if (!found | tooManyPlayers)
		{
			Debug.Log("found " + found + ", i " + i + ", tooManyPlayers " + tooManyPlayers);
			GameManager.instance.SetErrorMessage(newErrorMessage);
			Disconnect();
		}
	}

	/// <summary>
	/// Asks for a random room in the same mode whose "maxp" equals randomJoinNum, starting from
	/// localPlayersNum and going up one value per failure. With 2 local players it tries maxp 2, 3,
	/// 4 and so on, which favours fuller rooms that still fit. At 9 it gives up and creates a room.
	/// </summary>
	void TryToJoinRandom()
	{
		if (randomJoinNum == 9)
		{
			CreateRoom();
		}
		else
		{
			Hashtable photonCustomProperties = new Hashtable()
				{
					{ "mode", LobbyName(myLobbyType)},
					{ "maxp", randomJoinNum},
				};
			randomJoinNum++;
			PhotonNetwork.JoinRandomRoom(photonCustomProperties, 0);
		}
	}

	public void BackToCSS()
	{
		goBackToCharacterSelect.UnTrigger();
		goBackToCharacterSelect.ActivateByForce();
	}

	/// <summary>
	/// Online, it joins the lobby and gives up local control of every slot until the slots are
	/// assigned. In offline mode it creates an unnamed local room instead.
	/// </summary>
	void OnConnectedToMaster()
	{
		if (!PhotonNetwork.offlineMode)
		{
			JoinLobby();
			for (int i = 0; i < 9; i++)
			{
				playersIControl[i] = false;
				slotsIControl[i] = false;
			}
		}
		else
		{
			PhotonNetwork.CreateRoom("");
		}
	}

	void OnJoinedLobby()
	{
		if (!PhotonNetwork.offlineMode && !getOut)
		{
			justJoinedALobby = true;
		}
	}

	void OnReceivedRoomListUpdate()
	{
		if (!PhotonNetwork.offlineMode && !getOut)
		{
			if (justJoinedALobby)
			{
				justJoinedALobby = false;
				if (publicGame)
				{
					StartCoroutine(SearchRoom());
				}
				else
				{					
					if (host)
					{
						CreateRoom();
					}
					else
					{
						StartCoroutine(SearchRoom());
					}
				}
			}
		}
	}

	/// <summary>
	/// Entering an online room sets instance and registers this client's players in the room count.
	/// The master claims slots 0 to localPlayersNum-1 for itself and opens the Steam room. Any
	/// other client asks the master for slots through the JoinRoom RPC.
	/// </summary>
	void OnJoinedRoom()
	{
		if (!PhotonNetwork.offlineMode && !getOut)
		{
			instance = this;
			tryingToConnect = false;
			changingRoom = false;
			Join(localPlayersNum);
			myID = PhotonNetwork.player.ID;
			masterID = PhotonNetwork.masterClient.ID;
			if (EOSManager.epicEnabled)
			{
				EOSPresenceManager.UpdateJoinPresence(getPassword(), myLobbyType);
				EOSPresenceManager.SetInvitePayload(getPassword(), myLobbyType);
			}

			if (myID == masterID)
			{
				if(networkSteam)
				{
					networkSteam.CreateSteamRoom();
				}
				for (int player = 0; player < localPlayersNum; player++)
				{

					// With several local players each name gets a suffix number from 1 up; a lone
					// player gets 0, meaning no suffix.
					int number = localPlayersNum > 1 ? player + 1 : 0;
					Debug.Log("Calling AddPlayerToLists with parameters: " + player + ", " + number + ", " + myID + "; from NM.OnJoinedRoom");
					AddPlayerToLists(player, myID, myName, number);
					photonView.RPC("AddPlayerToLists", PhotonTargets.Others, player, myID, myName, number);
				}
			}
			else
			{
				Debug.Log("Joined someone elses room");
				photonView.RPC("JoinRoom", PhotonTargets.MasterClient, myID, localPlayersNum, myName);
			}
		}
	}


	void OnCreatedRoom()
	{
		if (!PhotonNetwork.offlineMode && !getOut)
		{
			tryingToConnect = false;
			instance = this;
		}
	}

	void OnMasterClientSwitched(PhotonPlayer newMaster)
	{
		if (!PhotonNetwork.offlineMode && !getOut)
		{
			masterID = newMaster.ID;
		}
	}

	/// <summary>
	/// Only scenes past level 2 handle this. It restores offline mode and local control of every
	/// slot, and returns to the online menu unless a new connection is already under way.
	/// </summary>
	void OnDisconnectedFromPhoton()
	{
		if (Application.loadedLevel > 2)
		{
			if(networkSteam)
			{
				networkSteam.LeaveSteamRoom();
			}
			disconnecting = false;
			joinedThroughPhoton = false;
			joinedThroughSteam = false;
			myPassword = "";
			PhotonNetwork.offlineMode = true;
			instance = null;
			for (int i = 0; i < 9; i++)
			{
				playersIControl[i] = true;
				slotsIControl[i] = true;
			}
			if (!tryingToConnect)
			{
				GameManager.instance.GoingBackInMenus();
				goBackToOnlineMenu.UnTrigger();
				goBackToOnlineMenu.ActivateByForce();
			}
			DisplayError();
		}
    }

	/// <summary>
	/// Runs on the master for each newcomer: it sends the host's Steam ID to the others and gives
	/// each of the newcomer's players the lowest free slot. A player with no free slot left is
	/// skipped. The parameter localPlayersNum hides the field of the same name here.
	/// </summary>
	[PunRPC]
	void JoinRoom(int playerID, int localPlayersNum, string playerName)
	{
		Debug.Log("Joined a Room?");
		photonView.RPC("InviteToSteamLobby", PhotonTargets.Others, networkSteam.GetSteamID().ToString());

		if (EOSManager.epicEnabled)
		{
			EOSPresenceManager.UpdateJoinPresence(getPassword(), myLobbyType);
			EOSPresenceManager.SetInvitePayload(getPassword(), myLobbyType);
		}

		for (int i = 0; i < localPlayersNum; i++)
		{
			int availableSlot = -1;
			for (int j = 0; j < 9; j++)
			{
				if (!playersInGame[j] && availableSlot == -1)
				{
					availableSlot = j;
				}
			}
			int number = localPlayersNum > 1 ? i + 1 : 0;

			if (availableSlot > -1)
			{
				AddPlayerToLists(availableSlot, playerID, playerName, number);
				photonView.RPC("AddPlayerToLists", PhotonTargets.Others, availableSlot, playerID, playerName, number);
			}
		}
	}

	/// <summary>
	/// On the master, frees every slot owned by the leaving player ID and repeats this on the other
	/// clients.
	/// </summary>
	[PunRPC]
	void LeaveRoom(int playerID)
	{
		for (int i = 0; i < 9; i++)
		{
			if (playersControl[i] == playerID)
			{
				RemovePlayerFromLists(i);
				photonView.RPC("RemovePlayerFromLists", PhotonTargets.Others, i);
			}
		}
	}


	[PunRPC]
	void SyncPlayerCount(int playerNum)
	{
		numberOfPlayers = playerNum;
	}

	/// <summary>
	/// Clients that came in through Photon join the host's Steam lobby by parsing the decimal Steam
	/// ID; clients that came in through Steam are already in it.
	/// </summary>
	[PunRPC]
	void InviteToSteamLobby(string hostSteamID)
	{
		if(!joinedThroughSteam)
		{
			joinedThroughPhoton = true;
			CSteamID lobbyID = new CSteamID(System.Convert.ToUInt64(hostSteamID));
			networkSteam.JoinSteamRoom(lobbyID);
		}
		else
		{
			Debug.Log("Dana's stupid code wanted me to join Steam again, but I already logged through Steam, so Dana's smart code stopped me");
		}
	}

	[PunRPC]
	void CloseSteamLobby()
	{
		if(networkSteam)
		{
			networkSteam.LeaveSteamRoom();
		}
	}

	void OnLeftRoom()
	{
	}

	void OnLeftLobby()
	{
	}

	/// <summary>
	/// Each failed random join retries with the next larger "maxp" until TryToJoinRandom creates a
	/// room.
	/// </summary>
	void OnPhotonRandomJoinFailed()
    {
		TryToJoinRandom();
	}

	void OnPhotonCreateRoomFailed()
	{
		GameManager.instance.SetErrorMessage("failed to create a game");
	}

	/// <summary>
	/// Only private joins fail visibly here; public games carry on through the random-join chain.
	/// </summary>
	void OnPhotonJoinRoomFailed()
	{
		if (!publicGame)
		{
			GameManager.instance.SetErrorMessage("no game found");
			Disconnect();
		}
	}

	/// <summary>
	/// With the values GetCodeFromCause returns, a client timeout or an expired ticket reconnects
	/// at once (-1), and any other cause takes the first branch back to the online menu.
	/// </summary>
	void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		failedToConnect = true;
		Debug.Log("Couldn't establish a connection because " + cause);
		int errorMessageNumber = GetCodeFromCause(cause);
		if (errorMessageNumber > 0)
		{
			getOut = true;
			Disconnect();
			GameManager.instance.GoingBackInMenus();
			goBackToOnlineMenu.UnTrigger();
			goBackToOnlineMenu.ActivateByForce();
		}
		else if (errorMessageNumber == -1)
		{
			Connect();
		}
		else
		{
			GameManager.instance.SetErrorMessage("failed to connect");
			Disconnect();
			GameManager.instance.GoingBackInMenus();
			goBackToOnlineMenu.UnTrigger();
			goBackToOnlineMenu.ActivateByForce();
		}
	}

	void OnConnectionFail(DisconnectCause cause)
	{
		Debug.Log("An existing connection failed because " + cause);
		GameManager.instance.SetErrorMessage("connection failed");
		StartCoroutine("WaitAndDisconnect");
	}

	/// <summary>
	/// Disconnects at once but waits, polling every 0.1 seconds, until no LevelTransition is
	/// running before navigating back to the online menu.
	/// </summary>
	IEnumerator WaitAndDisconnect()
	{
		Disconnect();
		while (LevelTransition.instance != null)
		{
			yield return new WaitForSeconds(0.1f);
		}
		GameManager.instance.GoingBackInMenus();
		goBackToOnlineMenu.UnTrigger();
		goBackToOnlineMenu.ActivateByForce();
	}

	int GetCodeFromCause(DisconnectCause cause)
	{
		switch (cause)
		{
			case(DisconnectCause.DisconnectByClientTimeout):
				Debug.Log("Cause: TimeoutDisconnect, trying to reconnect");
				return -1;
			case (DisconnectCause.AuthenticationTicketExpired):
				Debug.Log("Cause: AuthenticationTicketExpired, trying to reconnect");
				return -1;
			default:
				return 1000 * 1000 + 39 * 1000 + 999;
		}
	}

	/// <summary>
	/// Fills one slot. The control flags are true only when the owner is this client, and numberth
	/// adds a suffix such as "(2)". Indexes outside the arrays are ignored. Every CharacterSelect
	/// then rechecks ownership.
	/// </summary>
	[PunRPC]
	public void AddPlayerToLists(int playerNum, int playerID, string playerName, int numberth)
	{
		Debug.Log("Add " + playerNum + ", " + numberth + ", from " + playerID);
		if (!IsValidSlot(playerNum))
		{
			return;
		}
		playersIControl[playerNum] = (playerID == myID);
		slotsIControl[playerNum] = (playerID == myID);
		playersControl[playerNum] = playerID;
		playersInGame[playerNum] = true;
		playerNames[playerNum] = playerName;
		if (numberth != 0)
		{
			playerNames[playerNum] += "(" + numberth + ")";
		}
		CharacterSelect[] css = FindObjectsOfType<CharacterSelect>();
		foreach (CharacterSelect cs in css)
		{
			cs.CheckOwnership();
		}
	}

	[PunRPC]
	public void RemovePlayerFromLists(int playerNum)
	{
		Debug.Log("Removing player " + playerNum);
		if (!IsValidSlot(playerNum))
		{
			return;
		}
		playersIControl[playerNum] = false;
		playersControl[playerNum] = -1;
		playersInGame[playerNum] = false;
		playerNames[playerNum] = "";
	}

	/// <summary>
	/// Keeps an RPC index from going past the end of any of the five slot arrays.
	/// </summary>
	private static bool IsValidSlot(int playerNum)
	{
		return playerNum >= 0 && playerNum < playersIControl.Length && playerNum < slotsIControl.Length &&
			playerNum < playersControl.Length && playerNum < playersInGame.Length && playerNum < playerNames.Length;
	}

	/// <summary>
	/// Maps lobby type or game mode to the "mode" property: 0 private, 1 run, 2 king, 3 arena; any
	/// other value gives an empty string.
	/// </summary>
	string LobbyName(int modeNum)
	{
		switch (modeNum)
		{
			case 0:
				return "private";
			case 1:
				return "run";
			case 2:
				return "king";
			case 3:
				return "arena";
			default:
				return "";
		}
	}

	[PunRPC]
	void HostChange()
	{
		CharacterSelect[] css = FindObjectsOfType<CharacterSelect>();
		foreach (CharacterSelect cs in css)
		{
			cs.AskAgain();
		}

	}

	public void SendPlayerRecord()
	{
		byte languageCode = 0; // This is a hardcode

		int principalId = 0;

		photonView.RPC("AddPlayerRecord", PhotonTargets.Others, myName, languageCode, principalId);
	}

	[PunRPC]
	void AddPlayerRecord(string name, byte languageCode, int principalId)
	{
		List<string> names = new List<string>();
		List<byte> languageCodes = new List<byte>();
		List<uint> principalIds = new List<uint>();
		names.Add(name);
		languageCodes.Add(languageCode);
		principalIds.Add((uint)principalId);
	}

	/// <summary>
	/// Draws random decimal digits, passwordLength of them or twice as many for public games, and
	/// redraws until no room in the current room list has the same name.
	/// </summary>
	string CreatePassword(bool publicGame = false)
	{
		string nextPassword = "";
		bool passwordIsOk = false;
		int passwordLengthMeasure = publicGame ? passwordLength * 2 : passwordLength;
		while (passwordIsOk == false)
		{
			passwordIsOk = true;
			nextPassword = "";
			for (int i = 0; i < passwordLengthMeasure; i++)
			{
				nextPassword += Random.Range(0, 10).ToString();
			}

			foreach (RoomInfo r in PhotonNetwork.GetRoomList())
			{
				if (r.name == nextPassword)
				{
					passwordIsOk = false;
				}
			}
		}

		return nextPassword;
	}


	private string FindTokenValueForKey(string key)
	{
		for (int i = 0; i < tokenKeys.Length; i++)
		{
			if (tokenKeys[i] == key)
			{
				if (i < tokenKeys.Length - 1)
				{
					return tokenKeys[i + 1];
				}
			}
		}
		return "a";
	}

	/// <summary>
	/// The 4-second delay runs after a level load.
	/// </summary>
	IEnumerator TriggerAutoScroll()
	{
		yield return new WaitForSeconds(4f);
		LevelManager lm = FindObjectOfType<LevelManager>();
		if (lm)
		{
			lm.TriggerAutoScroll(true, 0, Vector3.zero);
		}
	}

	/// <summary>
	/// Shows the banner only while out of a room and on the online menu or level 2. Messages of 2
	/// characters or fewer count as empty, so once a message is shown it is replaced with "1" to
	/// stop it showing again on the next load.
	/// </summary>
	void DisplayError()
	{
		string errorMessage = GameManager.instance.GetErrorMessage();
		if (!instance)
		{
			if (Application.loadedLevel == GameManager.instance.onlineMenuNumber || Application.loadedLevel == 2)
			{
				if (errorMessage != null && errorMessage.Length > 2)
				{
					errorMessageSprite.enabled = true;
					errorMessageBackground.enabled = true;
					errorMessageText.Write(errorMessage, false, Language.none);
					errorMessageTime = Time.deltaTime;
					InputParser.pause = true;
					GameManager.instance.SetErrorMessage("1");
				}
			}
		}
	}

	/// <summary>
	/// Sent to everyone, but only the client whose ID matches leaves: it sets the "room full" error
	/// and returns to the online menu, disconnecting first if it is still in a room.
	/// </summary>
	[PunRPC]
	void SorryButGTFO(int playerId)
	{
		Debug.Log("GTFO, " + playerId + ", (I'm " + myID + ")");
		if (playerId == myID)
		{
			getOut = true;
			GameManager.instance.SetErrorMessage("room full or unavailable");
			if (instance)
			{
				Disconnect();
			}
			GameManager.instance.GoingBackInMenus();
			goBackToOnlineMenu.UnTrigger();
			goBackToOnlineMenu.ActivateByForce();
		}
	}
}
