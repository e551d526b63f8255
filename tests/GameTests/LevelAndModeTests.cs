/*
 * Plays rounds end to end through GameManager, PlayerSpawner, StartingGrid, LevelTransition,
 * MusicManager and ScoreManager on scenes built with the GameTest helpers. Frames are stepped,
 * then players, scores, transitions, music and the loaded scene are checked. Content for scenes
 * loaded later in a test comes from an Engine.SceneLoading hook. That hook is cleared once used so
 * later loads stay empty. Each test ends by checking Engine.Exceptions is empty, so a throw in any
 * frame fails it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelAndModeTests : GameTest
{
	[Fact]
	public void ALevelTheGameStartsInSpawnsAndCountsItsPlayers()
	{
		// Loading level 10 before BootScene.Setup makes the game start inside a level rather than
		// at the splash; the two spawn points are placed first.
		Engine.SetScenes(BootScene.Scenes);
		Engine.LoadNow(10);
		Spawnpoint(-3, 0);
		Spawnpoint(3, 0);
		BootScene.Setup();
		PlayerSpawner spawner = GameManager.instance.GetComponent<PlayerSpawner>();
		// The player prefab is assigned after Setup and before the first Step, which is the frame
		// the players appear.
		spawner.playerObject = PlayerPrefab();
		Engine.Step();
		// Started in a level, every slot counts as ready and plays; two spawn points take two of them.
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<MovementController>().Length);
		Assert.Equal(9, spawner.PlayersNum());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RoundStartSpawnsPlayersAndCountsDown()
	{
		StartingGrid grid = null;
		// Three spawn points are placed, yet only two players appear, so spawn points do not set
		// the player count.
		Level(10, 1, 2, () => {
			Spawnpoint(-3, 0);
			Spawnpoint(3, 0);
			Spawnpoint(9, 0);
			grid = Make("StartingGrid", go => {
				StartingGrid g = go.GetComponent<StartingGrid>();
				g.scoreBoard = Make("ScoreBoard", null, typeof(SpriteRenderer));
				g.modeSprites = new string[6];
				g.levelNameOnlyText = Text("LevelName");
				g.progressText = Text("Progress");
				g.progressTotalText = Text("Total");
				g.scorecardPrefab = Text("Scorecard").gameObject;
				new GameObject("Scorebox").AddComponent<SpriteRenderer>().transform.parent = g.scorecardPrefab.transform;
				g.countdownPrefab = Text("Countdown").gameObject;
				g.goPrefab = Text("Go", typeof(LocalizedText)).gameObject;
				// Registering the text objects lets StartingGrid clone them; the copies are found
				// later by the "(Clone)" suffix Unity adds.
				foreach (GameObject prefab in new[] { g.scorecardPrefab, g.countdownPrefab, g.goPrefab })
				{
					Engine.Register(null, prefab);
				}
			}, typeof(StartingGrid)).GetComponent<StartingGrid>();
		});
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		Assert.Equal(2, players.Length);
		Engine.Step();
		// Players are spawned with control disabled and keep it off through the countdown until
		// the GO clone appears.
		Assert.All(players, p => Assert.True(p.GetComponent<PlayerInput>().disableControl));
		Assert.Equal(2, grid.scoreBoard.transform.childCount);
		Assert.Equal("1/1", grid.progressText.text + grid.progressTotalText.text);
		Engine.Step(60);
		Assert.Equal("3", GameObject.Find("Countdown(Clone)").GetComponent<TextMesh>().text);
		Assert.False(MusicManager.GetIsPlaying());
		Engine.Step(150);
		Assert.NotNull(GameObject.Find("Go(Clone)"));
		Assert.All(players, p => Assert.False(p.GetComponent<PlayerInput>().disableControl));
		Assert.Equal("MainLoop", MusicManager.GetWhatIsPlaying());
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// Makes a named TextMesh with a MeshRenderer plus any extra component types and returns the
	/// TextMesh; the Go text uses the extra slot for LocalizedText.
	/// </summary>
	static TextMesh Text(string name, params Type[] more) => Make(name, go => {
		foreach (Type type in more)
		{
			go.AddComponent(type);
		}
	}, typeof(TextMesh), typeof(MeshRenderer)).GetComponent<TextMesh>();

	// A starting grid with no countdown: the round is on at once, its GO over after a second.
	static void QuickGrid() => Make("StartingGrid", go => {
		go.GetComponent<StartingGrid>().startingTimer = 0;
		go.GetComponent<StartingGrid>().adventureScorecard = Make("Scorecard", go2 => go2.GetComponent<SpriteRenderer>().enabled = false, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
	}, typeof(StartingGrid));

	[Fact]
	public void ArenaKillsPlayerLeftBehindAndLastStandingWins()
	{
		Level(16, 3, 2, () => { Spawnpoint(-3, 0); Spawnpoint(3, 0); QuickGrid(); }, lm => lm.lastStandingWins = true);
		Engine.Step();
		MovementController[] players = UnityEngine.Object.FindObjectsOfType<MovementController>();
		Assert.Equal(2, players.Length);
		// Forty units left puts the player out of the arena; two frames later it is destroyed and
		// marked dead.
		players[0].transform.position = new Vector3(-40, 0, 0);
		Engine.Step(2);
		// Unity's overloaded == reports the destroyed component as null, while playerNum on the
		// next line is still read from the same C# object.
		Assert.True(players[0] == null);
		Assert.False(gm.playersAlive[players[0].playerNum]);
		Assert.True(LevelTransition.instance == null);
		Engine.Step(60);
		Assert.Equal(players[1].playerNum, LevelTransition.instance.playerNumber);
		Assert.Equal(1, gm.getScore(players[1].playerNum));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RunCheckpointScoresAndLastLevelTieAddsArenaForTiedPlayers()
	{
		GameObject checkpoint = null;
		// Kept in one delegate so the tie's arena scene gets the same three spawn points and quick
		// grid as the level.
		Action build = () => { Spawnpoint(-3, 0); Spawnpoint(0, 0); Spawnpoint(3, 0); QuickGrid(); };
		Level(11, 1, 3, () => {
			build();
			checkpoint = Make("Checkpoint", null, typeof(BoxCollider), typeof(Checkpoint));
		});
		// Two levels in the list, level count 2, and player 1 already has a point, so when player
		// 0 scores at the checkpoint the two tie at 1 each on the last level.
		gm.GeneratePlayList(new[] { 10, 11 });
		gm.levelCount = 2;
		gm.updateScore(1, 1);
		Engine.Step();
		MovementController finisher = UnityEngine.Object.FindObjectsOfType<MovementController>().First(m => m.playerNum == 0);
		// Calls the checkpoint's trigger handler directly with the finisher's collider instead of
		// moving the player there.
		Engine.SendMessageTo(checkpoint, "OnTriggerEnter", finisher.collider);
		Assert.Equal(1, gm.getScore(0));
		Engine.Step();
		Assert.Equal(0, LevelTransition.instance.playerNumber);
		// The next level is one of two scene indices, and the one that loads later has a name
		// starting with "Arena".
		Assert.InRange(LevelTransition.instance.nextLevel, 16, 17);

		// Runs on every load during the 250 frames; each scene but index 9 is given a camera, a
		// level manager with nine extra-punch flags, and the round's objects.
		Engine.SceneLoading = (index, name) => {
			if (index != 9)
			{
				Make("Main Camera", go => { go.tag = "MainCamera"; go.GetComponent<Camera>().orthographic = true; }, typeof(Camera));
				Make("_LevelManager", go => { go.GetComponent<PowerupsController>().extraPunch = new bool[9]; }, typeof(LevelManager), typeof(PowerupsController));
				build();
			}
		};
		Engine.Step(250);
		Engine.SceneLoading = null;
		Assert.StartsWith("Arena", Application.loadedLevelName);
		Assert.True(gm.isItTie());
		// Only tied players 0 and 1 spawn in the arena, even though three spawn points exist.
		int[] spawned = Array.ConvertAll(UnityEngine.Object.FindObjectsOfType<MovementController>(), m => m.playerNum);
		Array.Sort(spawned);
		Assert.Equal(new[] { 0, 1 }, spawned);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TransitionShowsWhoWonLoadsNextLevelSavesAndSlidesOut()
	{
		Level(10, 1);
		gm.playList = new[] { 3, 10, 11, gm.victoryScreenNumber };
		gm.levelCount = 2;
		Engine.Step();
		// Registered under these paths so the panels' sprite names resolve to these exact
		// instances, which Assert.Same then checks.
		Sprite first = new Sprite(), second = new Sprite();
		Engine.Register("Sprites/RunTitle", first);
		Engine.Register("Sprites/RunRules", second);
		// Destroys any transition still up and steps a frame so its instance is gone before
		// CreateTransition makes the next one for the code.
		LevelTransition Show(int code)
		{
			if (LevelTransition.instance != null)
			{
				UnityEngine.Object.Destroy(LevelTransition.instance.transform.root.gameObject);
				Engine.Step();
			}
			gm.CreateTransition(code);
			return LevelTransition.instance;
		}

		// Negative codes choose special screens: -10 and -11 name a winning team, -5 shows the
		// skull, -6 a text that is neither empty nor "oops!" with no skull, and -7 an empty text
		// on black.
		LevelTransition t = Show(-10);
		Engine.Step(2);
		Assert.Equal("colourmaster wins!", t.colourmasterLocalization.GetComponent<TextMesh>().text);
		Assert.True(t.colourmaster.GetComponent<Renderer>().enabled);
		t = Show(-11);
		Engine.Step(2);
		Assert.Equal("run team wins!", t.colourmasterLocalization.GetComponent<TextMesh>().text);
		Assert.True(t.runteam.GetComponent<Renderer>().enabled);
		t = Show(-5);
		Engine.Step(2);
		Assert.True(t.skull.GetComponent<Renderer>().enabled);
		t = Show(-6);
		Engine.Step(2);
		Assert.DoesNotMatch("^(oops!)?$", t.transitionText.text);
		Assert.False(t.skull.GetComponent<Renderer>().enabled);
		t = Show(-7);
		Engine.Step(2);
		Assert.Equal("", t.transitionText.text);
		Assert.Equal(Color.black, t.GetComponent<Renderer>().material.color);
		// The panels and their name lists are set after CreateTransition but before any frame
		// runs, and the sprites are still loaded. Only entry 1 of each seven-entry list is filled,
		// and that is the one used.
		t = Show(-3);
		t.GMP1 = Make("Panel1", null, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		t.GMP2 = Make("Panel2", null, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		t.GMP1SpriteStrings = new[] { "", "RunTitle", "", "", "", "", "" };
		t.GMP2SpriteStrings = new[] { "", "RunRules", "", "", "", "", "" };
		Engine.Step(2);
		Assert.Same(first, t.GMP1.sprite);
		Assert.Same(second, t.GMP2.sprite);
		UnityEngine.Object.Destroy(t.transform.root.gameObject);
		Engine.Step();
		gm.levelCount = 2;

		// After 40 frames the Loading scene is up, after 100 more RunEasy2 is loaded and the save
		// file written, and 20 frames later the transition is gone and input unpaused.
		gm.CreateTransition(1);
		Engine.Step(2);
		Assert.Contains("blue hue", LevelTransition.instance.transitionText.text);
		Assert.True(InputParser.pause);
		Engine.Step(40);
		Assert.Equal("Loading", Application.loadedLevelName);
		Engine.Step(100);
		Assert.Equal("RunEasy2", Application.loadedLevelName);
		Assert.True(File.Exists(Path.Combine(dataPath, SaveManager.fileName)));
		Engine.Step(20);
		Assert.True(LevelTransition.instance == null);
		Assert.False(InputParser.pause);

		// After the last level, the results scene, with its music.
		Engine.Register("Music/Victory", AudioClip.Create("Victory", 44100, 1, 44100, false));
		gm.CreateTransition(1);
		Engine.Step(160);
		Assert.Equal("Victory", MusicManager.GetWhatIsPlaying());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void KingOfTheHillLonePlayerCountsDownAndScoresDeadRespawn()
	{
		KingOfTheHill hill = null;
		Level(18, 2, 2, () => {
			Spawnpoint(-3, 0);
			Spawnpoint(3, 0);
			QuickGrid();
			GameObject poof = Make("Poof", null, typeof(SpriteRenderer));
			Engine.Register(null, poof);
			hill = Make("Hill", go => {
				KingOfTheHill k = go.GetComponent<KingOfTheHill>();
				// Two seconds to win and half a second to respawn are 100 and 25 frames at 0.02 s
				// a frame, which fits the 40-frame respawn check and the win within 90 more
				// frames.
				k.secondsToWinIf2To5 = 2;
				k.secondsToRespawn = 0.5f;
				k.counter = Text("Counter").gameObject;
				// One object serves as both auras.
				k.aura1 = k.aura2 = Make("Aura", null, typeof(SpriteRenderer), typeof(ColoredObject)).GetComponent<ColoredObject>();
				k.respawnAnimation = poof;
			}, typeof(BoxCollider), typeof(KingOfTheHill)).GetComponent<KingOfTheHill>();
		});
		Engine.Step();
		MovementController[] players = UnityEngine.Object.FindObjectsOfType<MovementController>();
		MovementController king = players[0];
		int dead = players[1].playerNum;
		// Sending the other player out of the arena leaves the king alone on the hill, which
		// starts the win counter at secondsToWinIf2To5.
		players[1].transform.position = new Vector3(-40, 0, 0);
		Engine.SendMessageTo(hill.gameObject, "OnTriggerEnter", king.collider);
		Engine.Step(2);
		Assert.False(gm.playersAlive[dead]);
		Assert.Equal("2", hill.counter.GetComponent<TextMesh>().text);
		Assert.True(hill.counter.GetComponent<MeshRenderer>().enabled);
		Engine.Step(40);
		Assert.True(gm.playersAlive[dead]);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<MovementController>(), m => m.playerNum == dead);
		Assert.True(LevelTransition.instance == null);
		Engine.Step(90);
		Assert.Equal(1, gm.getScore(king.playerNum));
		Assert.Equal(king.playerNum, LevelTransition.instance.playerNumber);
		Assert.Empty(Engine.Exceptions);
	}

	// The victory screen's ScoreManager, with a winner text and one score line a player slot.
	static ScoreManager Results() => Make("ScoreManager", go => {
		ScoreManager results = go.GetComponent<ScoreManager>();
		results.winnerText = Text("Winner");
		results.scoreText = new TextMesh[9];
		for (int i = 0; i < 9; i++)
		{
			results.scoreText[i] = Text("Score" + i);
		}
	}, typeof(ScoreManager)).GetComponent<ScoreManager>();

	[Fact]
	public void ResultsListScoresAndNameWinnerTieOrNobody()
	{
		Level(10, 1, 3, () => { Spawnpoint(-3, 0); Spawnpoint(0, 0); Spawnpoint(3, 0); QuickGrid(); });
		// Scores 1, 1 and 2: slot 2, yellow, wins outright.
		gm.updateScore(0, 1);
		gm.updateScore(1, 1);
		gm.updateScore(2, 2);
		ScoreManager results = null;
		// The results object is built while scene 20 loads, as that scene's own content.
		Engine.SceneLoading = (index, name) => results = Results();
		Engine.LoadNow(20);
		Engine.SceneLoading = null;
		Engine.Step();
		Assert.Equal("red - 1", results.scoreText[0].text);
		Assert.Equal("yellow - 2", results.scoreText[2].text);
		// Slot 3 had no player, so its score line is hidden.
		Assert.False(results.scoreText[3].gameObject.activeSelf);
		Assert.Equal("yellow WINS", results.winnerText.text);
		Assert.Equal(gm.GetComponent<CostumesManager>().GetColor(2), results.winnerText.GetComponent<Renderer>().material.color);

		// One more point each for slots 0 and 1 makes 2, 2, 2, a tie; a new ScoreManager is made
		// to read the new totals.
		gm.updateScore(0, 1);
		gm.updateScore(1, 1);
		results = Results();
		Engine.Step();
		Assert.Equal("IT'S A TIE", results.winnerText.text);
		// Taking 2 from each leaves 0, 0, 0, which reads NOBODY WINS rather than a tie.
		for (int i = 0; i < 3; i++)
		{
			gm.updateScore(i, -2);
		}
		results = Results();
		Engine.Step();
		Assert.Equal("NOBODY WINS", results.winnerText.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AllPlayersDeadEndsRoundWithJeer()
	{
		Level(10, 1, 2, () => { Spawnpoint(-3, 0); Spawnpoint(3, 0); QuickGrid(); });
		Engine.Step();
		foreach (MovementController player in UnityEngine.Object.FindObjectsOfType<MovementController>())
		{
			// Forty units right takes both players out together, so neither survives.
			player.transform.position = new Vector3(40, 0, 0);
		}
		Engine.Step(2);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Player"));
		Assert.True(LevelTransition.instance == null);
		Engine.Step(100);
		// -5 marks a round with no survivor, the code whose transition shows the skull.
		Assert.Equal(-5, LevelTransition.instance.playerNumber);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CameraFollowsWaypointThenAutoScrollsZoomsAndSpawnsBackplanes()
	{
		GameObject backplane = Prefab("Backplane", null, typeof(MeshRenderer), typeof(Animator), typeof(BackPlane));
		// The waypoint turns on an auto scroll upward at its override speed 50, and autoZoom
		// widens the view as the camera climbs.
		Level(10, 1, 1, () => { Spawnpoint(0, 0); QuickGrid(); Floor(new Vector3(0, -0.5f, 0), new Vector3(60, 1, 1)); }, lm => {
			lm.suddenDeathSpeed = 25;
			lm.autoZoom = true;
			lm.backplane = backplane;
			lm.switchRate = 0.5f;
			lm.cameraWaypoint = new[] { Make("Waypoint", go => {
				go.transform.position = new Vector3(3, 0, -10);
				CameraWaypoint w = go.GetComponent<CameraWaypoint>();
				w.activateAutoScroll = true;
				w.scrollSpeedOverride = 50;
				w.scrollDirOverride = Vector3.up;
			}, typeof(CameraWaypoint)).transform };
		});
		Transform camera = Camera.main.transform;
		Engine.Step(5);
		// Five frames in, the camera is at x 2.5 on its way to the waypoint's x of 3.
		Assert.Equal(new Vector3(2.5f, 0, -10), camera.position);
		Engine.Step(35);
		Assert.Equal(3.5f, camera.position.x, 3);
		Assert.InRange(camera.position.y, 25, 35);
		Assert.InRange(Camera.main.orthographicSize, 13.3f, 20);
		Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
		BackPlane plane = UnityEngine.Object.FindObjectOfType<BackPlane>();
		// The backplane spawned on the switch rate is parented to the camera so it scrolls with
		// it.
		Assert.Equal(camera, plane.transform.parent);
		Assert.InRange(plane.backNumber, 0, 3);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void OnlineRoundSpawnsOwnSlotsThroughPhotonByScore()
	{
		// This client controls slots 0 and 1 of nine.
		NetworkManager.slotsIControl = new[] { true, true, false, false, false, false, false, false, false };
		Level(10, 1, 2, () => {
			// The network manager comes from the scene's own _NetworkManager, and a room is
			// created before spawning, so players are made through Photon.
			NetworkManager.instance = GameObject.Find("_NetworkManager").GetComponent<NetworkManager>();
			PhotonNetwork.CreateRoom("room");
			gm.updateScore(1, 1);
			Spawnpoint(-3, 5);
			Spawnpoint(3, 0);
		});
		MovementController[] players = UnityEngine.Object.FindObjectsOfType<MovementController>().OrderBy(m => m.playerNum).ToArray();
		Assert.Equal(new[] { 0, 1 }, players.Select(m => m.playerNum));
		// Players take spawn points in slot order: slot 0 at (-3, 5), slot 1 at (3, 0).
		Assert.Equal(new Vector3(-3, 5, 0), players[0].transform.position);
		Assert.Equal(new Vector3(3, 0, 0), players[1].transform.position);
		Assert.Equal(1, players[1].GetComponent<PhotonView>().instantiationData[0]);
		// One SyncPlayerNum RPC for each of the two spawned players.
		Assert.Equal(2, PhotonServer.SentRpcs.Count(r => r.Name == "SyncPlayerNum"));

		// Slot 1 ties with a remote slot: only it spawns again, still on this client's second pad.
		gm.GeneratePlayList(new[] { 10, 11 });
		gm.levelCount = 2;
		gm.updateScore(1, 1);
		gm.updateScore(2, 1);
		gm.GetNextLevel();
		Assert.True(gm.isItTie());
		// The first round's players are destroyed and a frame run so SpawnPlayers starts from an
		// empty scene.
		foreach (MovementController player in players)
		{
			UnityEngine.Object.Destroy(player.gameObject);
		}
		Engine.Step();
		gm.GetComponent<PlayerSpawner>().SpawnPlayers();
		MovementController tied = Assert.Single(UnityEngine.Object.FindObjectsOfType<MovementController>());
		Assert.Equal(1, tied.playerNum);
		Assert.Equal(1, tied.GetComponent<PlayerInput>().GetLocalNum());
		Assert.Empty(Engine.Exceptions);
	}
}
