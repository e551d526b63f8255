using System;
using UnityEngine;
using Xunit;

public class AdventureTests : GameTest
{
	// The boot's game manager with the transition prefab, then the named scene loaded; the camera is that scene's.
	GameManager Game(string scene)
	{
		Boot();
		gm.transition = TransitionPrefab();
		PhotonNetwork.offlineMode = false;
		// The scene's position in BootScene.Scenes is the index Engine.LoadNow takes; a name
		// missing from that list would pass -1.
		Engine.LoadNow(Array.IndexOf(BootScene.Scenes, scene));
		return gm;
	}

	// Steps until the transition in flight has finished.
	static void Travel()
	{
		// Five frames come first so that a transition requested just before the call has time to
		// appear; after that, at most 600 more frames are stepped while LevelTransition.instance
		// still exists.
		Engine.Step(5);
		for (int i = 0; i < 600 && LevelTransition.instance != null; i++)
		{
			Engine.Step();
		}
		// If the transition never ends, the failure message lists every exception the engine
		// collected.
		Assert.True(LevelTransition.instance == null, string.Join("\n", Engine.Exceptions));
	}

	static ChallengeManager ManagerPrefab()
	{
		GameObject prefab = new GameObject("_ChallengeManager");
		// The object stays inactive while its TextMesh and ChallengeManager are added and while it
		// is registered, and is activated only afterwards; the tests instantiate copies of it
		// rather than using it directly.
		prefab.SetActive(false);
		prefab.AddComponent<TextMesh>();
		prefab.AddComponent<ChallengeManager>();
		Engine.Register(null, prefab);
		prefab.SetActive(true);
		return prefab.GetComponent<ChallengeManager>();
	}

	static SpriteRenderer[] Sprites(GameObject parent, int count)
	{
		SpriteRenderer[] sprites = new SpriteRenderer[count];
		for (int i = 0; i < count; i++)
		{
			sprites[i] = Child(parent, "Sprite" + i, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		}
		return sprites;
	}

	static Challenge Tile(GameObject parent, Vector2 coord, GameObject particle)
	{
		// The name uses Vector2's text form, so each tile gets a distinct child name.
		GameObject go = Child(parent, "Challenge" + coord, typeof(SpriteRenderer), typeof(Challenge));
		Challenge c = go.GetComponent<Challenge>();
		c.coord = coord;
		c.difficulty = 1;
		// The three times are the medal thresholds: with 30, 20 and 15, a 17-second clear earns
		// rating 1 and a 10-second clear earns rating 2, as the tests assert.
		c.clearTimes = new float[] { 30, 20, 15 };
		c.targetScene = "RunEasy1";
		c.medalSprite = Sprites(go, 3);
		c.medalParticle = particle;
		// Tiles sit two units apart, so tile (1,0) is at x = 2, which is where the cursor test
		// expects the cursor.
		go.transform.position = new Vector3(coord.x * 2, coord.y * 2, 0);
		return c;
	}

	// The adventure map scene (MenuChallenge) with its 12x12 grid, Satura, display, cursor and posters.
	static ChallengeMenu Map()
	{
		Engine.LoadNow(GameManager.instance.challengeMenuNumber);
		GameObject particle = new GameObject("Particle");
		Engine.Register(null, particle);
		// The map's camera is tagged MainCamera and orthographic, so Camera.main finds it; the
		// _GridCamera beside it has no tag.
		Make("Main Camera", go => { go.tag = "MainCamera"; go.GetComponent<UnityEngine.Camera>().orthographic = true; }, typeof(UnityEngine.Camera));
		Make("_GridCamera", null, typeof(UnityEngine.Camera));
		GameObject root = new GameObject("Map");
		root.SetActive(false);
		ChallengeMenu menu = root.AddComponent<ChallengeMenu>();
		Child(root, "Cursor", typeof(Animator));
		menu.forest = Child(root, "Forest"); menu.tropical = Child(root, "Tropical"); menu.prison = Child(root, "Prison"); menu.spooky = Child(root, "Spooky");
		// Satura is an ordinary tile placed at (-1,-1), outside the grid, so At can also find it
		// by that coordinate.
		menu.satura = Tile(root, new Vector2(-1, -1), particle).gameObject;
		menu.poster = Sprites(root, 4);
		menu.challengeManager = ManagerPrefab().gameObject;
		menu.pauseBack = particle;
		GameObject grid = Child(root, "Grid");
		// Column is i % 12 and row is i / 12, so i = 13 gives tile (1,1); this matches the save
		// index y*12+x.
		for (int i = 0; i < 144; i++)
		{
			Tile(grid, new Vector2(i % 12, i / 12), particle);
		}
		GameObject d = Child(root, "Display", typeof(ChallengeDisplay));
		ChallengeDisplay display = menu.display = d.GetComponent<ChallengeDisplay>();
		display.challengeMenu = menu;
		display.nameText = Child(d, "Name", typeof(TextMesh), typeof(LocalizedText)).GetComponent<LocalizedText>();
		display.worldText = Child(d, "World", typeof(TextMesh), typeof(LocalizedText)).GetComponent<LocalizedText>();
		display.descriptionText = Child(d, "Description", typeof(TextMesh), typeof(LocalizedText)).GetComponent<LocalizedText>();
		// The three clear-time texts are loose objects that are not placed under Display.
		display.clearTimesText = new[] { new GameObject().AddComponent<TextMesh>(), new GameObject().AddComponent<TextMesh>(), new GameObject().AddComponent<TextMesh>() };
		display.recordText = Child(d, "Record", typeof(TextMesh)).GetComponent<TextMesh>();
		display.medalsText = Child(d, "Medals", typeof(TextMesh)).GetComponent<TextMesh>();
		display.recordMedals = Sprites(d, 3);
		display.medalIcon = d;
		display.medalParticle = particle;
		display.difficultyColors = new[] { Color.green, Color.yellow, Color.red, Color.magenta };
		// The root is activated only after every field of the menu and the display has been set.
		root.SetActive(true);
		return menu;
	}

	// A save file with the adventure arrays: (0,0) unlocked, the listed tiles cleared in 10.
	static void Save(params int[] cleared)
	{
		SaveManager.saveFile = new SaveFile();
		SaveManager.saveFile.adventureFirstTime = false;
		// The arrays have 145 entries. Entries 1 and 12 pair with tiles (1,0) and (0,1), as the
		// return test checks; this helper sets no entry beyond what is listed in cleared.
		SaveManager.saveFile.challengeUnlocked = new bool[145];
		SaveManager.saveFile.challengeComplete = new bool[145];
		SaveManager.saveFile.challengeRecord = new float[145];
		SaveManager.saveFile.challengeUnlocked[0] = true;
		for (int i = 0; i < 145; i++)
		{
			// A record of -1 means no time. The map shows it as "---", which the cursor test
			// checks on tile (1,0).
			SaveManager.saveFile.challengeRecord[i] = -1;
		}
		foreach (int i in cleared)
		{
			SaveManager.saveFile.challengeUnlocked[i] = SaveManager.saveFile.challengeComplete[i] = true;
			SaveManager.saveFile.challengeRecord[i] = 10;
		}
		SaveManager.FileSave();
	}

	/// <summary>
	/// This searches every Challenge in the scene, Satura included, and gives null when no tile has
	/// that coordinate.
	/// </summary>
	static Challenge At(int x, int y) => Array.Find(UnityEngine.Object.FindObjectsOfType<Challenge>(), c => c.coord == new Vector2(x, y));

	[Fact]
	public void ChallengeTimerRunsResetsOnDeathAndEndsOnWinOrQuit()
	{
		Game("MenuPress");
		ChallengeManager cm = UnityEngine.Object.Instantiate(ManagerPrefab().gameObject).GetComponent<ChallengeManager>();
		// Initialize gets the challenge coordinate, the target scene and a third argument, and
		// must report success before the run starts.
		Assert.True(cm.Initialize(new Vector2(1, 2), "RunEasy1", 3));
		// With the manager set up, transition code -7 leads into the challenge's target scene and
		// leaves the manager Resetting; the same code used later during the run quits back to the
		// map instead.
		gm.CreateTransition(-7, -1, "");
		Travel();
		Assert.Equal("RunEasy1", Application.loadedLevelName);
		Assert.Equal(ChallengeState.Resetting, cm.GetState());

		cm.SetState(ChallengeState.Active);
		// If a step is a sixtieth of a second, as the 180-step wait for the three-second save
		// indicator below implies, 75 active frames come to about 1.25 s, which shows as "0:01".
		Engine.Step(75);
		Assert.Equal("0:01", cm.GetComponent<TextMesh>().text);

		gm.CreateTransition(-5, -1, "");      // a death
		Travel();
		Assert.Equal("RunEasy1", Application.loadedLevelName);
		// The death sends the run back to the same level with the timer at zero.
		Assert.Equal(0f, cm.timer);
		Assert.Equal(ChallengeState.Resetting, cm.GetState());

		cm.SetState(ChallengeState.Active);
		Engine.Step(30);
		gm.CreateTransition(-8, -1, "");      // the win
		Travel();
		Assert.Equal("MenuChallenge", Application.loadedLevelName);
		Assert.Equal(3, cm.GetState());
		// Thirty active frames are about half a second; the range also leaves room for frames that
		// may pass before the timer stops.
		Assert.InRange(cm.timer, 0.4f, 1.5f);

		UnityEngine.Object.Destroy(cm.gameObject);
		// A fresh manager is used for the quit case, so no state is left over from the finished
		// run.
		cm = UnityEngine.Object.Instantiate(ManagerPrefab().gameObject).GetComponent<ChallengeManager>();
		cm.Initialize(new Vector2(1, 2), "RunEasy1", 3);
		gm.CreateTransition(-7, -1, "");
		Travel();
		cm.SetState(ChallengeState.Active);
		Engine.Step(30);
		gm.CreateTransition(-7, -1, "");      // quitting, as the pause menu's back does
		Travel();
		Assert.Equal("MenuChallenge", Application.loadedLevelName);
		// A run that is quit ends with the timer at -1, not with a time.
		Assert.Equal(-1f, cm.timer);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ReturnFromAClearGradesItUnlocksNeighboursPosterAndSaturaAndSaves()
	{
		// Every forest tile but (0,0) cleared, and the corners Satura needs in the other worlds.
		System.Collections.Generic.List<int> cleared = new System.Collections.Generic.List<int> { 11, 132, 143 };
		// Tiles with column and row both under 6 form the 6x6 forest corner; leaving out index 0
		// keeps 35 of them cleared.
		for (int i = 0; i < 144; i++)
		{
			if (i % 12 < 6 && i / 12 < 6 && i != 0) cleared.Add(i);
		}
		Save(cleared.ToArray());
		ChallengeMenu.ClearStatics();
		Game("MenuPress");
		Engine.Step();
		ChallengeManager back = UnityEngine.Object.Instantiate(ManagerPrefab().gameObject).GetComponent<ChallengeManager>();
		// This manager stands for one returning from a clear of tile (0,0). Its timer of 17.7 is
		// saved as a record of 17, as asserted below.
		back.Initialize(Vector2.zero, "RunEasy1", 0);
		back.timer = 17.7f;
		Engine.Step();
		// The map is built only after the returning manager exists, so the map can find it once
		// the map is active.
		ChallengeMenu menu = Map();
		// Many frames are stepped so that the map has finished handling the return before anything
		// is checked.
		Engine.Step(900);

		Assert.Equal(1, At(0, 0).completeRating);           // 17 s: under 20, over 15
		Assert.True(At(1, 0).unlocked && At(0, 1).unlocked);
		Assert.Equal(2, menu.medals);
		Assert.True(SaveManager.saveFile.posterUnlocked0);
		Assert.True(SaveManager.saveFile.saturaUnlocked);
		Assert.Equal(17f, SaveManager.saveFile.challengeRecord[0]);
		Assert.True(SaveManager.saveFile.challengeComplete[0] && SaveManager.saveFile.challengeUnlocked[1] && SaveManager.saveFile.challengeUnlocked[12]);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CutscenesMoveOnAndRecordThemPromptsWaitForAKeyAndSavesShowTheIndicator()
	{
		SaveManager.saveFile = new SaveFile();
		Game("MenuPress");

		// First showing of the adventure animatic: no skip, it moves on after its time.
		Engine.LoadNow(gm.challengeMenuNumber + 1);
		Make("Animatic", go => { go.GetComponent<AutomaticTransition>().targetScene = "MenuChallenge"; go.GetComponent<AutomaticTransition>().targetTime = 1; }, typeof(SpriteRenderer), typeof(AutomaticTransition));
		// On the first showing, neither Return press starts a transition; the check just below
		// confirms this.
		Engine.Step(2);
		Engine.Press(KeyCode.Return);
		Engine.Step(2);
		Engine.Press(KeyCode.Return);
		Engine.Step(2);
		Assert.True(LevelTransition.instance == null);
		// With targetTime 1, these 60 frames are enough for the animatic to move on by itself and
		// record that it was seen.
		Engine.Step(60);
		Assert.True(SaveManager.LoadBool("AdventureStartAnimSeen"));
		Assert.False(SaveManager.saveFile.adventureFirstTime);
		// animatic1 must be granted both in the tracker and in slot 0 of the saved "Achievements"
		// array.
		Assert.True(AchievementTracker.GetAchievement("animatic1") && SaveManager.LoadBoolArray("Achievements")[0]);
		Travel();
		Assert.Equal("MenuChallenge", Application.loadedLevelName);

		// Once seen, a second press skips it.
		Engine.LoadNow(gm.challengeMenuNumber + 1);
		// A target time of 100 means only the key presses can end this showing.
		Make("Animatic", go => go.GetComponent<AutomaticTransition>().targetTime = 100, typeof(SpriteRenderer), typeof(AutomaticTransition));
		Engine.Step(2);
		Engine.Press(KeyCode.Return);
		Engine.Step(2);
		Assert.True(LevelTransition.instance == null);
		Engine.Press(KeyCode.Return);
		Engine.Step(2);
		Assert.True(LevelTransition.instance != null);
		Travel();

		// A prompt shows its text after its delay and then moves on at any key, to the next level of the play list.
		gm.playList = new[] { gm.challengeMenuNumber };
		TextMesh prompt = Make("Prompt", go => { go.GetComponent<TextMesh>().text = "press any key"; go.GetComponent<PressToContinue>().leaveDelay = 0.5f; }, typeof(TextMesh), typeof(PressToContinue)).GetComponent<TextMesh>();
		Engine.Step(2);
		// This press comes before the 0.5 s delay has passed, so the text is still empty and no
		// transition starts.
		Engine.Press(KeyCode.Space);
		Engine.Step(2);
		Assert.Equal("", prompt.text);
		Assert.True(LevelTransition.instance == null);
		// After 30 more frames the delay has passed and the prompt's text is back.
		Engine.Step(30);
		Assert.Equal("press any key", prompt.text);
		Engine.Press(KeyCode.Space);
		Engine.Step(2);
		Assert.True(LevelTransition.instance != null);
		Travel();
		Assert.Equal("MenuChallenge", Application.loadedLevelName);

		// Each write shows "saving" for three seconds, in the Japanese font when the game is in Japanese.
		Engine.Step(180);
		Font raglan = new Font();
		GameObject prefab = new GameObject("SaveIndicator");
		prefab.SetActive(false);
		prefab.AddComponent<SaveIndicator>().raglan = raglan;
		prefab.GetComponent<SaveIndicator>().coop = new Font();
		Engine.Register("SaveIndicator", prefab);
		prefab.SetActive(true);
		// Japanese is active only while the write happens and the indicator starts. English is
		// restored afterwards, so later tests are not affected.
		LocalizationDictionary.language = Language.Japanese;
		SaveManager.SaveData(true);
		Engine.Step(10);
		LocalizationDictionary.language = Language.English;
		SaveIndicator indicator = UnityEngine.Object.FindObjectOfType<SaveIndicator>();
		// The indicator's private guiStyle field is read through reflection; the font it holds
		// must be raglan, the font given for Japanese.
		Assert.Same(raglan, ((GUIStyle)typeof(SaveIndicator).GetField("guiStyle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(indicator)).font);
		Engine.Step(180);
		// 180 more frames, three seconds, and the indicator has removed itself.
		Assert.Null(UnityEngine.Object.FindObjectOfType<SaveIndicator>());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MapShowsTheSaveMovesTheCursorAndGoesToTheChallenge()
	{
		Save(0);
		// Tile (0,0) is cleared in 10 s and tile (1,0) is unlocked but has no time; tile (0,1)
		// stays locked.
		SaveManager.saveFile.challengeUnlocked[1] = true;
		SaveManager.FileSave();
		ChallengeMenu.ClearStatics();
		Game("MenuPress");
		Engine.Step();
		ChallengeMenu menu = Map();
		Engine.Step(5);
		// A 10 s clear beats the 15 s threshold, so the rating is 2 and the third medal sprite is
		// shown.
		Assert.Equal(2, At(0, 0).completeRating);
		Assert.True(At(0, 0).medalSprite[2].enabled);
		Assert.True(At(1, 0).unlocked);
		Assert.False(At(0, 1).unlocked);
		Assert.Equal("0:10", menu.display.recordText.text);

		// Up leads to (0,1), which is locked, so the record text still shows tile (0,0)'s "0:10".
		Engine.Hold(KeyCode.UpArrow);                 // locked: the cursor stays
		Engine.Step(30);
		Engine.Hold(KeyCode.UpArrow, false);
		Assert.Equal("0:10", menu.display.recordText.text);
		Engine.Hold(KeyCode.RightArrow);
		Engine.Step(30);
		Engine.Hold(KeyCode.RightArrow, false);
		Engine.Step(60);
		// The cursor is now on (1,0), which has no record, so the display shows "---".
		Assert.Equal("---", menu.display.recordText.text);
		Assert.Equal(new Vector3(2, -0.5f, -1), GameObject.Find("Cursor").transform.position);   // the default speed's tween is done

		Engine.Press(KeyCode.Escape);                 // back asks first; back again cancels
		Engine.Step(2);
		// The first back instantiates the pauseBack object, which shows up as "Particle(Clone)";
		// the second back removes it.
		Assert.NotNull(GameObject.Find("Particle(Clone)"));
		Engine.Press(KeyCode.Escape);
		Engine.Step(2);
		Assert.Null(GameObject.Find("Particle(Clone)"));

		// Return enters the tile under the cursor, so the run starts in RunEasy1 with the
		// coordinate (1,0).
		Engine.Press(KeyCode.Return);
		Travel();
		Assert.Equal("RunEasy1", Application.loadedLevelName);
		Assert.Equal(new Vector2(1, 0), ChallengeManager.instance.challengeCoord);
		Assert.Empty(Engine.Exceptions);
	}

	// A Bowhemoth section as its scene holds it: camera, the run's manager, the level manager, the load trigger and a player.
	static void Section(int n)
	{
		Make("Main Camera", go => { go.tag = "MainCamera"; go.GetComponent<UnityEngine.Camera>().orthographic = true; }, typeof(UnityEngine.Camera));
		// currLevel is taken from the scene's number, so "BH2" builds a section at level 2;
		// lastLevel is 4.
		Make("_BowhemothManager", go => { go.GetComponent<BowhemothManager>().currLevel = n; go.GetComponent<BowhemothManager>().lastLevel = 4; }, typeof(TextMesh), typeof(BowhemothManager));
		// extraPunch is given nine entries.
		Make("_LevelManager", go => { go.GetComponent<LevelManager>().isBowhemoth = true; go.GetComponent<PowerupsController>().extraPunch = new bool[9]; }, typeof(LevelManager), typeof(PowerupsController));
		Make("Load", go => go.GetComponent<BowhemothTrigger>().isLoadPoint = true, typeof(BoxCollider), typeof(BowhemothTrigger));
		// The player's input and movement are disabled so it stays where it is; only the trigger
		// message and the test move things along.
		Make("Player", go => { go.tag = "Player"; go.GetComponent<PlayerInput>().enabled = go.GetComponent<MovementController>().enabled = false; }, typeof(BoxCollider), typeof(MovementController), typeof(PlayerInput));
	}

	[Fact]
	public void BowhemothRunShowsTimeAndDeathsLoadsTheNextSectionAtItsTriggerAndRespawnsOnDeath()
	{
		Game("BowhemothStartAnim");
		gm.gameMode = 5;
		// These leftover values from a previous run must be cleared by the start animation's
		// manager.
		BowhemothManager.timer = 99;
		BowhemothManager.deaths = 7;
		// The start animation's manager resets the run's time and deaths and removes itself.
		Make("Main Camera", go => { go.tag = "MainCamera"; go.GetComponent<UnityEngine.Camera>().orthographic = true; }, typeof(UnityEngine.Camera));
		Make("_BowhemothManager", go => go.GetComponent<BowhemothManager>().statText = go.GetComponent<TextMesh>(), typeof(TextMesh), typeof(BowhemothManager));
		Engine.Step();
		Assert.Equal(0, BowhemothManager.deaths);
		Assert.True(BowhemothManager.bowhemothManager == null);

		// Each time a scene whose name starts with "BH" loads, its section is built from the
		// number after the prefix; for example, "BH2" calls Section(2).
		Engine.SceneLoading = (index, name) => { if (name.StartsWith("BH")) Section(int.Parse(name.Substring(2))); };
		Engine.LoadNow(Array.IndexOf(BootScene.Scenes, "BH1"));
		Engine.Step(62);                              // past the trigger's one-second wait
		Assert.Equal("0:01\n0 deaths", BowhemothManager.bowhemothManager.statText.text);
		GameObject player = GameObject.FindWithTag("Player");
		// This sends the trigger message directly, as if the player had walked into the load
		// point.
		Engine.SendMessageTo(GameObject.Find("Load"), "OnTriggerEnter", player.GetComponent<Collider>());
		Assert.True(player.GetComponent<PlayerInput>().disableControl);
		Engine.Step(45);                              // the fade to black, then the preloaded section
		Assert.Equal("BH1", Application.loadedLevelName);
		Engine.Step(10);
		Assert.Equal("BH2", Application.loadedLevelName);

		BowhemothManager.deaths++;                    // as MovementController.Kill counts a death
		// Removing the player stands in for its death, and the level manager is expected to
		// respawn it.
		UnityEngine.Object.Destroy(GameObject.FindWithTag("Player"));
		Engine.Step(110);                             // the level manager waits two seconds into the level
		Travel();
		Engine.SceneLoading = null;
		Assert.Equal("BH2", Application.loadedLevelName);
		// The section number stays 2 after the respawn, so the run continues in the same section.
		Assert.Equal(2, BowhemothManager.bowhemothManager.currLevel);
		Engine.Step();
		Assert.EndsWith("\n1 deaths", BowhemothManager.bowhemothManager.statText.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void BowhemothEndCountsUpTimeAndDeathsGrantsItsAchievementsAndGoesToTheMenu()
	{
		Game("BowhemothEndAnim");
		// 1500.5 s is 25 minutes and half a second, which the count-up shows as "0:25:00".
		BowhemothManager.timer = 1500.5f;             // over 20 minutes with over 10 deaths: no bowhemoth3
		BowhemothManager.deaths = 12;
		GameObject root = new GameObject("End");
		root.SetActive(false);
		BowhemothEnd end = root.AddComponent<BowhemothEnd>();
		end.bowhemothText = Child(root, "Bowhemoth", typeof(TextMesh), typeof(LocalizedText)).GetComponent<TextMesh>();
		end.conqueredText = Child(root, "Conquered", typeof(TextMesh), typeof(LocalizedText)).GetComponent<TextMesh>();
		end.timeText = Child(root, "Time", typeof(TextMesh)).GetComponent<TextMesh>();
		end.deathsText = Child(root, "Deaths", typeof(TextMesh)).GetComponent<TextMesh>();
		end.startButton = Child(root, "Start", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		root.SetActive(true);
		Engine.Step(2);
		// The time is still hidden two frames in; it appears later and counts up.
		Assert.False(end.timeText.gameObject.activeSelf);

		Engine.Step(400);
		Assert.True(end.timeText.gameObject.activeSelf);
		// After 402 frames the shown time is still rising toward the final value.
		Assert.NotEqual("0:25:00", end.timeText.text);
		Engine.Step(250);
		Assert.Equal("0:25:00", end.timeText.text);
		Assert.Equal("12", end.deathsText.text);
		Assert.True(AchievementTracker.GetAchievement("bowhemoth1") && AchievementTracker.GetAchievement("bowhemoth2"));
		Assert.False(AchievementTracker.GetAchievement("bowhemoth3"));

		Engine.Step(50);
		// Return leaves the end screen for MenuPress, and animatic4 is granted on the way.
		Engine.Press(KeyCode.Return);
		Travel();
		Assert.Equal("MenuPress", Application.loadedLevelName);
		Assert.True(AchievementTracker.GetAchievement("animatic4"));
		Assert.Empty(Engine.Exceptions);
	}
}
