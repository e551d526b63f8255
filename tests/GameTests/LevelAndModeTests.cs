using System;
using System.IO;
using UnityEngine;
using Xunit;

public class LevelAndModeTests : GameTest
{
	GameManager gm;
	GameObject levelManager;

	// Loads build-list scene `scene` and builds what survives from the boot (the game manager with its
	// spawner) and what a level holds (camera, _LevelManager), as the scene would.
	GameManager Level(int scene, int mode, Action<LevelManager> setup = null)
	{
		Engine.SetScenes(BootScene.Scenes);
		Engine.LoadNow(scene);
		LocalizationDictionary.ChangeLanguage(Language.English);
		Color[] palette = new Color[10];
		for (int i = 0; i < palette.Length; i++)
		{
			palette[i] = new Color(i / 10f, 0, 0, 1);
		}
		GameObject transition = TransitionPrefab();
		gm = Make("_GameManager", go => {
			GameManager g = go.GetComponent<GameManager>();
			g.colorSet = new[] { Color.red, Color.blue, Color.green, Color.yellow };
			g.colourPalettes = new ColourSet[0];
			g.fonts = g.jpFonts = new Font[0];
			g.gameMode = mode;
			g.victoryScreenNumber = 20;
			g.randomRunEasyLow = 10; g.randomRunEasyHigh = 11; g.randomRunMediumLow = 12; g.randomRunMediumHigh = 13;
			g.randomRunHardLow = 14; g.randomRunHardHigh = 15; g.randomArenaRangeLow = 16; g.randomArenaRangeHigh = 17;
			g.randomKothRangeLow = 18; g.randomKothRangeHigh = 19;
			g.transition = transition;
			go.GetComponent<CostumesManager>().costumes = new[] {
				new Costume { character = true, name = "Hue", code = "HUE", palette = palette },
				new Costume { character = true, femaleSkeleton = true, name = "Val", code = "VAL", palette = (Color[])palette.Clone() } };
		}, typeof(PhotonView), typeof(GameManager), typeof(CostumesManager), typeof(PlayerSpawner)).GetComponent<GameManager>();
		Make("Main Camera", go => { go.tag = "MainCamera"; go.GetComponent<Camera>().orthographic = true; go.GetComponent<Camera>().orthographicSize = 13; go.transform.position = new Vector3(0, 0, -10); }, typeof(Camera));
		levelManager = Make("_LevelManager", go => {
			go.GetComponent<LevelManager>().cameraWaypoint = new Transform[0];
			PowerupsController powerups = go.GetComponent<PowerupsController>();
			powerups.powerupPackages = new PowerupPackage[0];
			powerups.extraPunch = new bool[9];
			powerups.backwardsPunch = new bool[9];
			setup?.Invoke(go.GetComponent<LevelManager>());
		}, typeof(LevelManager), typeof(PowerupsController));
		return gm;
	}

	// The transition prefab: a root holding the LevelTransition with its text, skeletons and emblems.
	static GameObject TransitionPrefab()
	{
		GameObject root = new GameObject("Transition");
		root.SetActive(false);
		GameObject Part(string name, params Type[] types)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = root.transform;
			foreach (Type type in types)
			{
				go.AddComponent(type);
			}
			return go;
		}
		GameObject screen = Part("Screen", typeof(MeshRenderer));
		LevelTransition t = screen.AddComponent<LevelTransition>();
		GameObject text = Part("Text", typeof(TextMesh), typeof(MeshRenderer), typeof(LocalizedText));
		GameObject cmText = Part("CMText", typeof(TextMesh), typeof(MeshRenderer), typeof(LocalizedText));
		t.transitionText = text.GetComponent<TextMesh>();
		t.transitionLocalization = text.GetComponent<LocalizedText>();
		t.colourmasterLocalization = cmText.GetComponent<LocalizedText>();
		t.hueObject = Part("Hue", typeof(MeshRenderer), typeof(SkeletonAnimation), typeof(AnimationSetter));
		t.valObject = Part("Val", typeof(MeshRenderer), typeof(SkeletonAnimation), typeof(AnimationSetter));
		t.skull = Part("Skull", typeof(SpriteRenderer), typeof(Animator));
		t.colourmaster = Part("Colourmaster", typeof(MeshRenderer));
		t.runteam = Part("Runteam", typeof(MeshRenderer));
		foreach (GameObject emblem in new[] { t.skull, t.colourmaster, t.runteam })
		{
			emblem.GetComponent<Renderer>().enabled = false;
		}
		Engine.Register(null, root);
		root.SetActive(true);
		return root;
	}

	[Fact]
	public void TransitionCheersWinnerLoadsNextLevelSavesAndSlidesOut()
	{
		Level(10, 1);
		gm.playList = new[] { 3, 10, 11, 20 };
		gm.levelCount = 2;
		Engine.Step();

		gm.CreateTransition(-10);
		Engine.Step(2);
		Assert.Equal("colourmaster wins!", LevelTransition.instance.colourmasterLocalization.GetComponent<TextMesh>().text);
		Assert.True(LevelTransition.instance.colourmaster.GetComponent<Renderer>().enabled);
		UnityEngine.Object.Destroy(LevelTransition.instance.transform.root.gameObject);
		Engine.Step();
		gm.CreateTransition(-5);
		Engine.Step(2);
		Assert.True(LevelTransition.instance.skull.GetComponent<Renderer>().enabled);
		UnityEngine.Object.Destroy(LevelTransition.instance.transform.root.gameObject);
		Engine.Step();
		gm.levelCount = 2;

		gm.CreateTransition(1);
		Engine.Step(2);
		Assert.Contains("Hue", LevelTransition.instance.transitionText.text);
		Assert.True(InputParser.pause);
		Engine.Step(40);
		Assert.Equal("Loading", Application.loadedLevelName);
		Engine.Step(100);
		Assert.Equal("RunEasy2", Application.loadedLevelName);
		Assert.True(File.Exists(SaveManager.FilePath()));
		Engine.Step(20);
		Assert.True(LevelTransition.instance == null);
		Assert.False(InputParser.pause);
		Assert.Empty(Engine.Exceptions);
	}
}
