/*
 * Drives the game's online flow frame by frame through Engine steps and key presses, while
 * PhotonServer, SteamStandIn and EpicStandIn supply the rooms, remote players, lobbies and
 * invites. Boot builds the boot scene, wires one transition object into the game manager and the
 * network manager, and keeps that network manager in a field for the asserts. Host builds on Boot:
 * it loads the online menu and presses Return on a host item, so tests that need a hosted private
 * room start from it. Most tests end by asserting that Engine recorded no exceptions; the PUN
 * callback test instead expects one.
 */
using System;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class OnlineTests : GameTest
{
	/// <summary>
	/// One transition object, given to GameManager, to the network manager's room changer and to
	/// every item MenuItem makes; Boot creates it before any of them is used.
	/// </summary>
	GameObject transition;
	/// <summary>
	/// The scene's network manager, found by name at boot. Tests compare it with
	/// NetworkManager.instance, which is false in local play and the same object once online.
	/// </summary>
	NetworkManager nm;

	// The boot objects (splash left out) and the transition prefab.
	void Boot(bool epic = false)
	{
		if (epic)
		{
			// Signed in to Epic at boot (the splash waits for it).
			PlayerPrefs.SetInt("epicEnabled", 1);
			BootScene.Setup();
			Engine.Step(150);
			Assert.True(Epic.OnlineServices.EpicStandIn.Connected);
		}
		else
		{
			BootScene.Setup();
			// Without Epic the splash is switched off at once, and no steps are spent waiting on
			// it.
			GameObject.Find("Splash").SetActive(false);
		}
		// Hosting and joining both land in scene 3, so the character select objects are built
		// whenever it loads. The public game test adds its own handler on top of this one with +=,
		// and the auto-scroll test replaces it.
		Engine.SceneLoading = (index, name) => { if (index == 3) CharacterSelectScene(); };
		transition = TransitionPrefab();
		GameManager.instance.transition = transition;
		nm = GameObject.Find("_NetworkManager").GetComponent<NetworkManager>();
		nm.goToANewRoom.transition = transition;
		// Two steps let the boot objects run before a test acts on them.
		Engine.Step(2);
	}

	// Rooms that other players made, there in the lobby the game joins, as it joins it.
	static void RoomsOnLobbyJoin(params (string name, Hashtable properties)[] rooms)
	{
		// The handler clears itself on its first call, so the rooms are added once, to whichever
		// lobby is joined first; later lobby joins, such as after a disconnect, add nothing.
		PhotonServer.LobbyJoined = lobby =>
		{
			foreach ((string name, Hashtable properties) in rooms)
			{
				PhotonServer.AddRoom(name, properties, lobby: lobby);
			}
			PhotonServer.LobbyJoined = null;
		};
	}

	// A menu item of the online menu, selected, that Return activates.
	MenuObjectNetwork MenuItem(Action<MenuObjectNetwork> setup)
	{
		// setup runs after the default flags are set, so it can override them, as the join test
		// does with connect = false.
		return Make("Online", go =>
		{
			MenuObjectNetwork item = go.GetComponent<MenuObjectNetwork>();
			// selected together with activateWithMenuNext lets the single Return in PressOnMenu
			// activate this item.
			item.selected = item.activateWithMenuNext = item.connect = true;
			item.transition = transition;
			setup(item);
		}, typeof(MenuObjectNetwork)).GetComponent<MenuObjectNetwork>();
	}

	/// <summary>
	/// Ten steps let the menu run before the key goes in, and one step after lets the item handle
	/// the press.
	/// </summary>
	void PressOnMenu(KeyCode key)
	{
		Engine.Step(10);
		Engine.Press(key);
		Engine.Step();
	}

	// Hosts a private game from the online menu: on return, the character select scene is loaded and the room made.
	void Host()
	{
		Boot();
		// Scene 5 is the online menu; leaving a room or failing to connect brings the game back to
		// it.
		Engine.LoadNow(5);
		// Game mode 2 and one local player, which the hosted room shows as players = 1 and
		// GameManager.gameMode 2.
		MenuItem(item => { item.setPrivate = item.setHost = true; item.setGameMode = 2; item.setNumberOfPlayers = 1; });
		PressOnMenu(KeyCode.Return);
		// Checked straight after Return; the 200 steps that follow cover the connection, the scene
		// 3 load and the room creation.
		Assert.True(NetworkManager.tryingToConnect);
		Engine.Step(200);
	}

	[Fact]
	public void LocalPlayRunsOfflineInALocalRoom()
	{
		Boot();
		Assert.True(PhotonNetwork.offlineMode);
		Assert.NotNull(PhotonNetwork.room);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.False(NetworkManager.instance);
		// In offline mode an RPC to All runs locally, so the count changes with no server
		// involved.
		nm.photonView.RPC("SyncPlayerCount", PhotonTargets.All, 3);
		Assert.Equal(3, NetworkManager.numberOfPlayers);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void HostingAPrivateGameConnectsAndCreatesACodedRoomMirroredOnSteam()
	{
		Host();

		Assert.Equal(3, Application.loadedLevel);
		Assert.Same(nm, NetworkManager.instance);
		Assert.False(PhotonNetwork.offlineMode);
		Room room = PhotonNetwork.room;
		// The room name is a four-digit code; the same code is shown in the Password text and
		// written into the Steam lobby's password data.
		Assert.Matches("^[0-9]{4}$", room.name);
		Assert.Equal(room.name, nm.getPassword());
		Assert.Equal(room.name, GameObject.Find("Password").GetComponent<TextMesh>().text);
		Assert.Equal("private", room.customProperties["mode"]);
		Assert.Equal(1, room.customProperties["players"]);
		Assert.Equal(2, GameManager.instance.gameMode);
		Assert.True(NetworkManager.playersInGame[0] && NetworkManager.playersIControl[0]);
		Assert.Equal(PhotonNetwork.player.ID, NetworkManager.playersControl[0]);
		// A Steam lobby is made alongside the Photon room, and the local user is a member of it.
		CSteamID lobby = nm.GetComponent<NetworkSteam>().GetSteamID();
		Assert.True(SteamStandIn.IsMember(lobby));
		Assert.Equal(room.name, SteamMatchmaking.GetLobbyData(lobby, "password"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void JoiningByCodeFindsARoomThatAppearsLateAndTheMasterAssignsASlot()
	{
		Boot();
		// Captures the lobby the game joins, so the late room can be added to that same lobby.
		string lobby = null;
		PhotonServer.LobbyJoined = joined => lobby = joined;
		Engine.LoadNow(5);
		MenuObjectPassword[] digits = new MenuObjectPassword[4];
		for (int i = 0; i < 4; i++)
		{
			// Copied for each pass, so each closure keeps its own slot number rather than the loop
			// variable.
			int slot = i;
			digits[i] = Make("Digit" + i, go => go.GetComponent<MenuObjectPassword>().slotNumber = slot, typeof(TextMesh), typeof(MenuObjectPassword)).GetComponent<MenuObjectPassword>();
		}
		Engine.Step();
		Assert.Equal("0", digits[1].GetComponent<TextMesh>().text);
		digits[1].selected = true;
		// Up on the selected slot-1 digit raises it from 0 to 1, which makes the code 0010.
		PressOnMenu(KeyCode.UpArrow);
		Assert.Equal("1", digits[1].GetComponent<TextMesh>().text);
		digits[1].selected = false;
		// connect is turned off for a join; setPassword takes the code from the four digits.
		MenuItem(item => { item.setJoin = item.setPassword = true; item.connect = false; item.setNumberOfPlayers = 1; });
		PressOnMenu(KeyCode.Return);
		Assert.Equal("0010", nm.getPassword());

		// After 150 steps scene 3 is loaded while the search is still looking.
		Engine.Step(150);
		Assert.Equal(3, Application.loadedLevel);
		Engine.Step(220);   // the search looks every 0.5 s, ten times: the room turns up before the last look
		// The room starts with 1 player; the join raises its count to 2.
		Room room = PhotonServer.AddRoom("0010", new Hashtable { { "mode", "private" }, { "maxp", 4 }, { "players", 1 } }, lobby: lobby);
		Engine.Step(30);

		Assert.Same(room, PhotonNetwork.room);
		Assert.Equal(2, room.customProperties["players"]);
		SentRpc ask = PhotonServer.SentRpcs.Single(r => r.Name == "JoinRoom");
		Assert.Equal(PhotonTargets.MasterClient, ask.Targets);
		// The ask to the master carries this client's player ID, its local player count 1 and its
		// name.
		Assert.Equal(new object[] { PhotonNetwork.player.ID, 1, "Player" }, ask.Args);
		nm.AddPlayerToLists(1, PhotonNetwork.player.ID, "Player", 0);   // the master's answer
		Assert.True(NetworkManager.playersIControl[1]);
		Assert.Same(nm, NetworkManager.instance);
		// ?? "" lets a null error message pass as no error.
		Assert.Equal("", GameManager.instance.GetErrorMessage() ?? "");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheStoreButtonOpensTheStoreOverlay()
	{
		Boot();
		Make("Eshop", go => go.GetComponent<MenuObjectEshop>().selected = go.GetComponent<MenuObjectEshop>().activateWithMenuNext = true, typeof(MenuObjectEshop));
		PressOnMenu(KeyCode.Return);
		// One overlay is opened, with the value 0.
		Assert.Equal(new uint[] { 0 }, SteamStandIn.StoreOverlays);
	}

	[Fact]
	public void TheDisconnectPromptLeavesTheRoomAndGoesBackOfflineToTheOnlineMenu()
	{
		Host();
		Make("Prompt", null, typeof(DisconnectPrompt));
		// Return confirms the prompt; two steps are enough for offline mode and the dropped
		// instance, but the move back to scene 5 takes longer.
		Engine.Press(KeyCode.Return);
		Engine.Step(2);

		Assert.True(PhotonNetwork.offlineMode);
		Assert.False(NetworkManager.instance);
		Assert.False(NetworkManager.playersInGame[0]);
		// playersInGame[0] is cleared while playersIControl[0] stays set, so the local player
		// still controls slot 0 back on the menu.
		Assert.True(NetworkManager.playersIControl[0]);
		Engine.Step(200);
		Assert.Equal(5, Application.loadedLevel);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AnInviteThroughTheSteamOverlayJoinsTheHostsRoom()
	{
		Boot();
		// Room 1234 appears once the game joins a lobby, and the friend's Steam lobby carries the
		// same code as its password, which is how the invite finds the Photon room.
		RoomsOnLobbyJoin(("1234", new Hashtable { { "mode", "private" }, { "maxp", 4 }, { "players", 1 } }));
		CSteamID lobby = SteamStandIn.AddFriendLobby("password", "1234", "lobbyType", "0");
		SteamStandIn.InviteFromFriend(lobby);
		Engine.Step(200);

		Assert.True(NetworkManager.joinedThroughSteam);
		Assert.True(SteamStandIn.IsMember(lobby));
		Assert.Equal("1234", PhotonNetwork.room.name);
		Assert.Same(nm, NetworkManager.instance);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void HostingSetsPresenceAndInviteLeavingClearsThemAndAnAcceptedInviteJoins()
	{
		Boot(epic: true);
		Engine.LoadNow(5);
		MenuItem(item =>
		{
			item.setPrivate = item.setHost = true;
			item.setGameMode = 2;
			item.setNumberOfPlayers = 1;
		});
		Engine.Step(10);
		Engine.Press(KeyCode.Return);
		Engine.Step(200);
		string code = PhotonNetwork.room.name;
		// Both values are the room code followed by " 0".
		Assert.Equal(code + " 0", Epic.OnlineServices.EpicStandIn.PresenceJoinInfo);
		Assert.Equal(code + " 0", Epic.OnlineServices.EpicStandIn.InvitePayload);

		Make("Prompt", null, typeof(DisconnectPrompt));
		Engine.Press(KeyCode.Return);
		Engine.Step(200);
		// Leaving clears the presence to null but the invite payload to an empty string.
		Assert.Null(Epic.OnlineServices.EpicStandIn.PresenceJoinInfo);
		Assert.Equal("", Epic.OnlineServices.EpicStandIn.InvitePayload);

		RoomsOnLobbyJoin(("4321", new Hashtable { { "mode", "private" }, { "maxp", 4 }, { "players", 1 } }));
		// Accepting a custom invite with payload "4321 0" returns 1; the game then joins room
		// 4321, sets that presence and finalizes the invite with Success.
		Assert.Equal(1, Epic.OnlineServices.EpicStandIn.FireCustomInviteAccepted("4321 0"));
		Engine.Step(200);
		Assert.Equal("4321", PhotonNetwork.room.name);
		Assert.Same(nm, NetworkManager.instance);
		Assert.Equal("4321 0", Epic.OnlineServices.EpicStandIn.PresenceJoinInfo);
		Assert.Equal(Epic.OnlineServices.Result.Success, Epic.OnlineServices.EpicStandIn.FinalizedInvites.Single().result);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AQuickMatchJoinsARoomOfItsModeWithRoomForItsPlayersElseCreatesOne()
	{
		Boot();
		Engine.LoadNow(5);
		// Joining with 2 players needs room for 1 + 2 = 3. "run" allows 2, so only "king" (max 3)
		// fits, and game mode 2 is the "king" mode, as the created room shows below.
		RoomsOnLobbyJoin(("run", new Hashtable { { "mode", "run" }, { "maxp", 2 }, { "players", 1 } }), ("king", new Hashtable { { "mode", "king" }, { "maxp", 3 }, { "players", 1 } }));
		MenuItem(item => { item.setPublic = true; item.setGameMode = 2; item.setNumberOfPlayers = 2; });
		PressOnMenu(KeyCode.Return);
		Engine.Step(200);
		Assert.Equal("king", PhotonNetwork.room.name);
		Assert.Equal(3, PhotonNetwork.room.customProperties["players"]);
		Assert.Same(nm, NetworkManager.instance);

		// Closing "king" makes it unjoinable, so the second quick match finds no room and creates
		// its own "king" room as master, holding its 2 players.
		PhotonNetwork.room.open = false;
		Make("Prompt", null, typeof(DisconnectPrompt));
		Engine.Press(KeyCode.Return);
		Engine.Step(200);
		Assert.Equal(5, Application.loadedLevel);
		MenuItem(item => { item.setPublic = true; item.setGameMode = 2; item.setNumberOfPlayers = 2; });
		PressOnMenu(KeyCode.Return);
		Engine.Step(200);
		Room room = PhotonNetwork.room;
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal("king", room.customProperties["mode"]);
		Assert.Equal(2, room.customProperties["players"]);
		Assert.Contains(room, PhotonServer.Rooms);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WhenTheMasterLeavesTheNextTakesOverPrunesTheDepartedAndEndsAMatchLeftWithOnePlayer()
	{
		Boot();
		RoomsOnLobbyJoin(("5555", new Hashtable { { "mode", "private" }, { "maxp", 4 }, { "players", 1 } }));
		nm.JoinSteamGame("5555", 0);   // as an invite does: through a room change
		Engine.Step(200);
		Room room = PhotonNetwork.room;
		Assert.Equal("5555", room.name);
		PhotonPlayer master = PhotonNetwork.masterClient;
		PhotonPlayer third = PhotonServer.AddRemotePlayer();
		nm.AddPlayerToLists(0, master.ID, "Host", 0);   // the master's roster
		nm.AddPlayerToLists(1, PhotonNetwork.player.ID, "Me", 0);
		nm.AddPlayerToLists(2, third.ID, "Third", 0);
		// Cleared, so the asserts below only see RPCs sent after the master leaves.
		PhotonServer.SentRpcs.Clear();

		// This client is next in line: it becomes host, buffers HostChange to all, removes the
		// departed master's slot 0 and counts 2 players, which it also writes into the room's
		// players.
		PhotonServer.RemoveRemotePlayer(master);
		Engine.Step(150);
		Assert.True(nm.host);
		Assert.Contains(PhotonServer.SentRpcs, r => r.Name == "HostChange" && r.Targets == PhotonTargets.AllBuffered);
		Assert.False(NetworkManager.playersInGame[0]);
		Assert.Contains(PhotonServer.SentRpcs, r => r.Name == "RemovePlayerFromLists" && (int)r.Args[0] == 0);
		Assert.Equal(2, NetworkManager.numberOfPlayers);
		Assert.Equal(2, room.customProperties["players"]);

		// Mode 2 in scene 18 is a running match; when the third player leaves, one player is left
		// and the match ends offline with an error.
		GameManager.instance.gameMode = 2;
		Engine.LoadNow(18);
		PhotonServer.RemoveRemotePlayer(third);
		// Steps until offline mode, at most 150, so the error is read as soon as the match ends.
		for (int i = 0; i < 150 && !PhotonNetwork.offlineMode; i++)
		{
			Engine.Step();
		}
		Assert.Equal("too many players disconnected", GameManager.instance.GetErrorMessage());
		Engine.Step(200);
		Assert.Equal(5, Application.loadedLevel);
		Assert.True(nm.errorMessageSprite.enabled);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ARemotePlayerTakesTheSentMotionEasingItsSpriteAndTheOtherSidesHitsAndTriggersReplay()
	{
		Host();
		PhotonPlayer other = PhotonServer.AddRemotePlayer();
		// A spawned player with a PhotonView owned by owner and a SynchronizePlayer, so
		// serialization runs from the owner's copy to the other client's.
		MovementController Networked(int num, Vector3 position, int owner) => SpawnedPlayer(num, position, go =>
		{
			go.AddComponent<PhotonView>().ownerId = owner;
			go.AddComponent<SynchronizePlayer>();
		});
		MovementController mine = Networked(0, new Vector3(3, 2, 0), PhotonNetwork.player.ID);
		MovementController copy = Networked(1, new Vector3(2.5f, 2, 0), other.ID);
		// The copy faces left first, so facing right afterwards shows the facing came from mine.
		copy.SetLookingRight(false);
		mine.GetComponent<Rigidbody>().velocity = new Vector3(4, 1, 0);
		Vector3 spriteOrigin = copy.sprite.transform.localPosition;

		// Position, facing and velocity are taken as sent, while the sprite is offset to stay
		// where it was: moving from 2.5 to 3 gives an offset of -0.5, which eases to -0.1 after
		// one step.
		PhotonServer.Serialize(mine.photonView, copy.photonView);
		Assert.Equal(new Vector3(3, 2, 0), copy.transform.position);
		Assert.True(copy.IsLookingRight());
		Assert.Equal(new Vector3(4, 1, 0), copy.GetComponent<Rigidbody>().velocity);
		Assert.Equal(-0.5f, copy.sprite.transform.localPosition.x - spriteOrigin.x, 3);
		Engine.Step();
		Assert.Equal(-0.1f, copy.sprite.transform.localPosition.x - spriteOrigin.x, 3);
		Assert.Equal(new Vector3(4, 1, 0), copy.GetComponent<Rigidbody>().velocity);

		// Disabled, so the trigger enabling it can be seen.
		TimeMove moved = Make("Mover", go => go.GetComponent<TimeMove>().enabled = false, typeof(TimeMove)).GetComponent<TimeMove>();
		NetworkAide aide = Make("Aide", go =>
		{
			go.GetComponent<NetworkAide>().breakables = new[] { Make("Crate", go => go.GetComponent<Breakable>().health = 3, typeof(Breakable), typeof(BoxCollider)).GetComponent<Breakable>() };
			go.GetComponent<NetworkAide>().triggers = new[] { Make("Zone", go => (go.GetComponent<TriggerScript>().triggerTimeMove, go.GetComponent<TriggerScript>().targets) = (true, new[] { moved.gameObject }), typeof(TriggerScript)).GetComponent<TriggerScript>() };
		}, typeof(PhotonView), typeof(NetworkAide)).GetComponent<NetworkAide>();
		Engine.Step();
		PhotonServer.SentRpcs.Clear();
		// Break and Trigger apply the other side's events: the crate goes from 3 health to 2 and
		// the zone enables the mover, and neither sends an RPC back.
		aide.Break(0, 1, -1, 1);
		aide.Trigger(0, true);
		Assert.Equal(2, aide.breakables[0].health);
		Assert.True(moved.enabled);
		Assert.Empty(PhotonServer.SentRpcs);
		// A local hit sends Break to others, buffered; its last argument is 0 where the received
		// call passed 1.
		aide.breakables[0].Hit();
		Assert.Equal(new object[] { 0, 1, -1, 0 }, PhotonServer.SentRpcs.Single(r => r.Name == "Break" && r.Targets == PhotonTargets.OthersBuffered).Args);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void OnlineTheRoomClosesAndOpensOfflineOnlyObjectsGoAndALevelAutoScrollsAfterFourSeconds()
	{
		Host();
		CSteamID lobby = nm.GetComponent<NetworkSteam>().GetSteamID();
		// Close shuts the Photon room and leaves the Steam lobby; Open reopens the room.
		nm.Close();
		Assert.False(PhotonNetwork.room.open);
		Assert.False(SteamStandIn.IsMember(lobby));
		nm.Open();
		Assert.True(PhotonNetwork.room.open);

		GameObject offlineOnly = null;
		// Replaces Boot's handler, so level 10 gets a camera, a level manager and an offline-only
		// object instead of the character select objects.
		Engine.SceneLoading = (index, name) =>
		{
			Make("Main Camera", go => { go.tag = "MainCamera"; go.GetComponent<Camera>().orthographic = true; }, typeof(Camera));
			Make("_LevelManager", go =>
			{
				go.GetComponent<PowerupsController>().extraPunch = new bool[9];
				go.GetComponent<LevelManager>().onlineScrollSpeed = go.GetComponent<LevelManager>().onlineLastManSpeed = 0;   // only the auto-scroll moves the camera
			}, typeof(LevelManager), typeof(PowerupsController));
			offlineOnly = Make("OfflineOnly", null, typeof(DestroyOnOnline));
		};
		Engine.LoadNow(10);
		// 190 steps fall short of the four seconds and 210 pass them; the offline-only object is
		// already gone at 190.
		Engine.Step(190);
		// == null is Unity's check, true once the object is destroyed.
		Assert.True(offlineOnly == null);
		Assert.Equal(0, Camera.main.transform.position.x);
		Engine.Step(20);
		Assert.True(Camera.main.transform.position.x > 0);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void APublicGameWithTwoPlayersCountsDownThenStartsItsRunRounds()
	{
		Boot();
		TextMesh timer = null;
		// += keeps Boot's scene 3 handler, so the character select objects still load and the
		// timer is added to them.
		Engine.SceneLoading += (index, name) => { if (index == 3) timer = Make("Timer", null, typeof(TextMesh)).GetComponent<TextMesh>(); };   // the lobby's countdown
		Engine.LoadNow(5);
		MenuItem(item => { item.setPublic = true; item.setGameMode = 1; item.setNumberOfPlayers = 1; });
		PressOnMenu(KeyCode.Return);
		Engine.Step(200);
		Assert.True(PhotonNetwork.isMasterClient);
		PhotonPlayer other = PhotonServer.AddRemotePlayer();
		// Sent to the master, which is this client, so it runs locally.
		nm.photonView.RPC("JoinRoom", PhotonTargets.MasterClient, other.ID, 1, "Other");   // the joiner's ask
		slots[1].UpdateState((int)CharacterSelectStates.ready);   // its slot, as its client reports it
		Engine.Step(2);
		// With a second player ready the countdown starts at 10 and reads 8 after 100 more steps.
		Assert.Equal("10", timer.text);
		Engine.Step(100);
		Assert.Equal("8", timer.text);

		Engine.Step(400);
		int[] rounds = GameManager.instance.playList;
		Assert.Equal(6, rounds.Length);   // the five rounds, then the victory screen
		// InRange is inclusive, so each round is one of levels 10 through 15.
		Assert.All(rounds.Take(5), level => Assert.InRange(level, 10, 15));
		Assert.False(PhotonNetwork.room.open);
		Engine.Step(150);
		Assert.Equal(rounds[0], Application.loadedLevel);
		Assert.True(NetworkManager.playersInGame[1]);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AnExceptionInAPunCallbackReachesTheEngine()
	{
		Boot();
		Engine.LoadNow(5);
		RoomsOnLobbyJoin(("old", new Hashtable { { "mode", "king" }, { "maxp", 3 } }));   // no player count
		MenuItem(item => { item.setPublic = true; item.setGameMode = 2; item.setNumberOfPlayers = 2; });
		PressOnMenu(KeyCode.Return);
		Engine.Step(200);
		// The room lacks "players", so OnJoinedRoom throws a NullReferenceException, which Engine
		// records with its stack trace.
		Assert.Contains(Engine.Exceptions, e => e is NullReferenceException && e.StackTrace.Contains("NetworkManager.OnJoinedRoom"));
	}

	[Fact]
	public void TheConnectionTestJoinsARoomElseCreatesItsOwn()
	{
		// No Boot here: ConnectionTest connects by itself and ends in its own room "Beeparty"
		// rather than in "Full".
		PhotonServer.AddRoom("Full", maxPlayers: 1);
		Make("ConnectionTest", null, typeof(ConnectionTest));
		Engine.Step(5);
		Assert.Equal("Beeparty", PhotonNetwork.room.name);
		Assert.Equal(ClientState.Joined, PhotonNetwork.connectionStateDetailed);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AConnectionThatKeepsTimingOutGivesUpAfterElevenSeconds()
	{
		Boot();
		Engine.LoadNow(5);
		MenuItem(item => { item.setPrivate = item.setHost = true; item.setNumberOfPlayers = 1; });
		PressOnMenu(KeyCode.Return);
		int frames = 0;
		// Every try is failed until the error appears or 600 steps pass; frames counts the steps
		// taken, and frames times FixedStep should be about 11 seconds.
		for (; frames < 600 && GameManager.instance.GetErrorMessage() != "connection failed"; frames++)
		{
			PhotonServer.FailConnection(DisconnectCause.DisconnectByClientTimeout);   // each try times out and is retried
			Engine.Step();
		}
		Assert.Equal("connection failed", GameManager.instance.GetErrorMessage());
		Assert.InRange(frames * Engine.FixedStep, 10.9f, 11.1f);
		Engine.Step(200);
		Assert.Equal(5, Application.loadedLevel);
		Assert.Empty(Engine.Exceptions);
	}
}
