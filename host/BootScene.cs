using UnityEngine;

/// <summary>
/// The engine's part of the boot scene: the build list of scenes and the boot objects that the boot
/// code cannot run without, with the inspector values that code reads. Scenes after the boot start
/// empty but for what survives the load.
/// </summary>
public static class BootScene
{
	// Build list: menus below 10 (PlayerSpawner spawns players only in levels above 9), then levels. The boot
	// scene is the title (the splash shows over it); BackToLogo returns to scene 1, BackToMenu to 2.
	public static readonly string[] Scenes = {
		"MenuLogo", "MenuLogoReturn", "MenuPress", "MenuCharacterSelect", "MenuOptions", "MenuOnline",
		"MenuGameSettings", "MenuGallery", "MenuControllers", "Loading",
		"RunEasy1", "RunEasy2", "RunMedium1", "RunMedium2", "RunHard1", "RunHard2",
		"Arena1", "Arena2", "Koth1", "Koth2",
		"MenuPressScore", "MenuCredits", "MenuCreditsSpace", "MenuWhitebox",
		"MenuChallenge", "AdventureStartAnim", "MenuSpace", "SpaceStartAnim",
		"BowhemothStartAnim", "BH1", "BowhemothEndAnim", "ExplainAdventure", "ExplainColourmaster",
		"BH2", "BH3", "BH4"
	};

	public static void Setup()
	{
		Engine.SetScenes(Scenes);
		GameObject musicPlayer = Inactive("_MusicPlayer", typeof(MusicPlayer), typeof(AudioSource), typeof(AudioSource));
		AudioSource[] sources = musicPlayer.GetComponents<AudioSource>();
		musicPlayer.GetComponent<MusicPlayer>().source = sources[0];
		musicPlayer.GetComponent<MusicPlayer>().fadeSource = sources[1];
		Engine.Register("Music/_MusicPlayer", musicPlayer);
		musicPlayer.SetActive(true);

		GameObject camera = Inactive("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		camera.GetComponent<Camera>().orthographic = true;
		camera.GetComponent<Camera>().orthographicSize = 13;
		camera.transform.position = new Vector3(0, 0, -10);

		GameObject gameManager = Inactive("_GameManager", typeof(PhotonView), typeof(GameManager), typeof(CostumesManager), typeof(AchievementViewer), typeof(PlayerSpawner));
		GameManager gm = gameManager.GetComponent<GameManager>();
		gm.colorSet = new[] { Color.red, Color.blue, Color.green, Color.yellow };   // the four level colours
		gm.onlineMenuNumber = 5;
		gm.gameSettingsNumber = 6;
		gm.optionsNumber = 4;
		gm.galleryNumber = 7;
		gm.victoryScreenNumber = 20;
		gm.explainAdventureNumber = 31;
		gm.explainColourmasterNumber = 32;
		gm.randomRunEasyLow = 10; gm.randomRunEasyHigh = 11;
		gm.randomRunMediumLow = 12; gm.randomRunMediumHigh = 13;
		gm.randomRunHardLow = 14; gm.randomRunHardHigh = 15;
		gm.randomArenaRangeLow = 16; gm.randomArenaRangeHigh = 17;
		gm.randomKothRangeLow = 18; gm.randomKothRangeHigh = 19;
		gm.challengeMenuNumber = 24;
		gm.spaceChallengeMenuNumber = 26;  // each map is followed by its intro, for a first-time player
		gm.bowhemothNumber = 28;     // the start animation, which resets the run before BH1
		gm.scenesBeforeRun = 1;      // the character select, first in each play list
		gm.secondsForBack = 1;
		// The palettes standard to space: standard holds the level colours; the art's colours of the others are
		// not in the code, so each is a darker placeholder.
		gm.colourPalettes = new ColourSet[(int)ColourPalette.shuffle];
		for (int p = 0; p < gm.colourPalettes.Length; p++)
		{
			float shade = 1f - p / 10f;
			gm.colourPalettes[p] = new ColourSet { palette = (ColourPalette)p, colours = System.Array.ConvertAll(gm.colorSet, c => new Color(c.r * shade, c.g * shade, c.b * shade, 1)) };
		}
		// The 20 chances a box rolls (0-19) in each mode's table: every powerup but nothing, in turn.
		PowerupTypes[] powerups = new PowerupTypes[20];
		for (int i = 0; i < powerups.Length; i++)
		{
			powerups[i] = (PowerupTypes)(1 + i % (int)PowerupTypes.cameraInverse);
		}
		gm.frontPowerups = gm.midPowerups = gm.backPowerups = gm.kothPowerups = gm.arenaPowerups = gm.colourmasterPowerups = powerups;
		Color[] palette = new Color[10];
		for (int i = 0; i < palette.Length; i++)
		{
			palette[i] = Color.white;
		}
		gameManager.GetComponent<CostumesManager>().costumes = new[] {
			new Costume { character = false, femaleSkeleton = false, name = "Hue", code = "DEFAULT", palette = palette },
			new Costume { character = false, femaleSkeleton = true, name = "Val", code = "DEFAULT", palette = (Color[])palette.Clone() }
		};
		gameManager.GetComponent<PhotonView>().viewID = 999;
		// The achievements that the code completes by key, each named by its key, and their pop-up (a blank prefab).
		AchievementViewer viewer = gameManager.GetComponent<AchievementViewer>();
		viewer.achievements = System.Array.ConvertAll(new[] {
			"animatic1", "animatic2", "animatic3", "animatic4", "animatic5", "animatic6", "bowhemoth1", "bowhemoth2", "bowhemoth3",
			"gang", "gnvt", "mtmd", "tiebreaker", "unty", "usurper" }, key => new AchievementViewer.Achievement(key, key));
		viewer.achievementDisplay = new GameObject("AchievementDisplay");
		Engine.Register(null, viewer.achievementDisplay);

		GameObject network = Inactive("_NetworkManager", typeof(PhotonView), typeof(NetworkManager), typeof(NetworkSteam));
		network.GetComponent<PhotonView>().viewID = 998;
		NetworkManager nm = network.GetComponent<NetworkManager>();
		nm.passwordLength = 4;
		nm.errorMessageSeconds = 5;
		nm.pressBackToDisconnectSeconds = 1;
		// A public game: the rounds of each mode, and the lobby's wait once two players are in.
		nm.runLevels = 5;
		nm.kingLevels = 3;
		nm.arenaLevels = 3;
		nm.waitTimerSeconds = 10;
		nm.waitTimerExtraSeconds = 3;
		// Its banner and the menu items it drives are its children, so they outlive scene loads as it does.
		nm.errorMessageText = Child<LocalizedText>(network, "ErrorText", typeof(TextMesh), typeof(LocalizedText));
		nm.errorMessageSprite = Child<SpriteRenderer>(network, "ErrorSprite", typeof(SpriteRenderer));
		nm.errorMessageBackground = Child<SpriteRenderer>(network, "ErrorBackground", typeof(SpriteRenderer));
		nm.goBackToOnlineMenu = Child<MenuObjectRunbow>(network, "BackToOnline", typeof(MenuObjectRunbow));
		nm.goBackToOnlineMenu.playList = new[] { gm.onlineMenuNumber };
		nm.goToANewRoom = Child<MenuObjectNetwork>(network, "NewRoom", typeof(MenuObjectNetwork));
		nm.goToANewRoom.connect = true;

		GameObject splash = Inactive("Splash", typeof(SplashScreen));
		splash.GetComponent<SplashScreen>().epicSettings = gm.epicSettings = new EOSSettings { productName = "placeholder", productVersion = "1.0", productId = "placeholder-product",
			sandboxId = "placeholder-sandbox", deploymentId = "placeholder-deployment", clientId = "placeholder-client", clientSecret = "placeholder-secret" };

		foreach (GameObject go in new[] { camera, gameManager, network, splash })
		{
			go.SetActive(true);
		}
	}

	// A child of an inactive boot object, with these components; they wake with their parent.
	static T Child<T>(GameObject parent, string name, params System.Type[] components) where T : Component
	{
		GameObject go = Inactive(name, components);
		go.transform.parent = parent.transform;
		go.SetActive(true);
		return go.GetComponent<T>();
	}

	// An inactive object with these components, so inspector values are set before Awake runs.
	static GameObject Inactive(string name, params System.Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		foreach (System.Type type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}
}
