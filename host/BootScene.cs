using UnityEngine;

/// <summary>
/// The engine's part of the boot scene: the build list of scenes and the boot objects that the boot
/// code cannot run without, with the inspector values that code reads. Scenes after the boot start
/// empty but for what survives the load.
/// </summary>
public static class BootScene
{
	// Build list: menus below 10 (PlayerSpawner spawns players only in levels above 9), then levels.
	public static readonly string[] Scenes = {
		"MenuSplash", "MenuLogo", "MenuPress", "MenuCharacterSelect", "MenuOptions", "MenuOnline",
		"MenuGameSettings", "MenuGallery", "MenuControllers", "Loading",
		"RunEasy1", "RunEasy2", "RunMedium1", "RunMedium2", "RunHard1", "RunHard2",
		"Arena1", "Arena2", "Koth1", "Koth2",
		"VictoryScreen", "MenuPressScore", "MenuCredits", "MenuCreditsSpace", "MenuWhitebox",
		"MenuChallenge", "MenuSpace", "AdventureStartAnim", "SpaceStartAnim",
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
		gm.colorSet = new[] { Color.red, Color.blue, Color.green, Color.yellow, Color.magenta, Color.cyan, Color.white, Color.grey, Color.black };
		gm.onlineMenuNumber = 5;
		gm.gameSettingsNumber = 6;
		gm.optionsNumber = 4;
		gm.galleryNumber = 7;
		gm.victoryScreenNumber = 20;
		gm.explainAdventureNumber = 32;
		gm.explainColourmasterNumber = 33;
		gm.randomRunEasyLow = 10; gm.randomRunEasyHigh = 11;
		gm.randomRunMediumLow = 12; gm.randomRunMediumHigh = 13;
		gm.randomRunHardLow = 14; gm.randomRunHardHigh = 15;
		gm.randomArenaRangeLow = 16; gm.randomArenaRangeHigh = 17;
		gm.randomKothRangeLow = 18; gm.randomKothRangeHigh = 19;
		gm.challengeMenuNumber = 25;
		gm.spaceChallengeMenuNumber = 26;
		gm.bowhemothNumber = 29;     // the start animation, which resets the run before BH1
		gm.scenesBeforeRun = 10;
		Color[] palette = new Color[10];
		for (int i = 0; i < palette.Length; i++)
		{
			palette[i] = Color.white;
		}
		gameManager.GetComponent<CostumesManager>().costumes = new[] {
			new Costume { character = true, femaleSkeleton = false, name = "Hue", code = "HUE", palette = palette },
			new Costume { character = true, femaleSkeleton = true, name = "Val", code = "VAL", palette = (Color[])palette.Clone() }
		};

		GameObject network = Inactive("_NetworkManager", typeof(PhotonView), typeof(NetworkManager), typeof(NetworkSteam));

		GameObject splash = Inactive("Splash", typeof(SplashScreen));
		splash.GetComponent<SplashScreen>().epicSettings = gm.epicSettings = new EOSSettings { productName = "placeholder", productVersion = "1.0", productId = "placeholder-product",
			sandboxId = "placeholder-sandbox", deploymentId = "placeholder-deployment", clientId = "placeholder-client", clientSecret = "placeholder-secret" };

		foreach (GameObject go in new[] { camera, gameManager, network, splash })
		{
			go.SetActive(true);
		}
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
