using System;
using UnityEngine;
using Xunit;

public class AdventureTests : GameTest
{
	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}

	// The level transition prefab (root with the sliding panel), as GameManager.CreateTransition instantiates it.
	static GameObject TransitionPrefab()
	{
		GameObject root = new GameObject("_Transition");
		root.SetActive(false);
		GameObject panel = Child(root, "Panel", typeof(MeshRenderer), typeof(TextMesh), typeof(LocalizedText), typeof(LevelTransition));
		LevelTransition lt = panel.GetComponent<LevelTransition>();
		lt.transitionText = panel.GetComponent<TextMesh>();
		lt.transitionLocalization = panel.GetComponent<LocalizedText>();
		lt.hueObject = Child(root, "Hue", typeof(MeshRenderer), typeof(SkeletonAnimation));
		lt.valObject = Child(root, "Val", typeof(MeshRenderer), typeof(SkeletonAnimation));
		lt.skull = Child(root, "Skull", typeof(SpriteRenderer), typeof(Animator));
		Engine.Register(null, root);
		root.SetActive(true);
		return root;
	}

	// Offline game manager in the menus, with the transition prefab; the camera is the target scene's.
	static GameManager Game(int scene)
	{
		PhotonNetwork.offlineMode = false;
		Engine.SetScenes(BootScene.Scenes);
		Engine.LoadNow(scene);
		Make("_GameManager", go => {
			GameManager gm = go.GetComponent<GameManager>();
			gm.transition = TransitionPrefab();
			gm.fonts = gm.jpFonts = new Font[0];
			gm.randomRunEasyLow = gm.scenesBeforeRun = 10;
			gm.challengeMenuNumber = 25;
			go.GetComponent<CostumesManager>().costumes = new[] { new Costume { character = true, name = "Hue", code = "HUE", palette = new Color[10] } };
		}, typeof(PhotonView), typeof(GameManager), typeof(CostumesManager), typeof(PlayerSpawner));
		return GameManager.instance;
	}

	// Steps until the transition in flight has finished.
	static void Travel()
	{
		Engine.Step(5);
		for (int i = 0; i < 600 && LevelTransition.instance != null; i++)
		{
			Engine.Step();
		}
		Assert.True(LevelTransition.instance == null);
	}

	static ChallengeManager ManagerPrefab()
	{
		GameObject prefab = new GameObject("_ChallengeManager");
		prefab.SetActive(false);
		prefab.AddComponent<TextMesh>();
		prefab.AddComponent<ChallengeManager>();
		Engine.Register(null, prefab);
		prefab.SetActive(true);
		return prefab.GetComponent<ChallengeManager>();
	}

	[Fact]
	public void ChallengeTimerRunsResetsOnDeathAndEndsOnWinOrQuit()
	{
		GameManager gm = Game(0);
		ChallengeManager cm = UnityEngine.Object.Instantiate(ManagerPrefab().gameObject).GetComponent<ChallengeManager>();
		Assert.True(cm.Initialize(new Vector2(1, 2), "RunEasy1", 3));
		gm.CreateTransition(-7, -1, "");
		Travel();
		Assert.Equal("RunEasy1", Application.loadedLevelName);
		Assert.Equal(ChallengeState.Resetting, cm.GetState());

		cm.SetState(ChallengeState.Active);
		Engine.Step(75);
		Assert.Equal("0:01", cm.GetComponent<TextMesh>().text);

		gm.CreateTransition(-5, -1, "");      // a death
		Travel();
		Assert.Equal("RunEasy1", Application.loadedLevelName);
		Assert.Equal(0f, cm.timer);
		Assert.Equal(ChallengeState.Resetting, cm.GetState());

		cm.SetState(ChallengeState.Active);
		Engine.Step(30);
		gm.CreateTransition(-8, -1, "");      // the win
		Travel();
		Assert.Equal("MenuChallenge", Application.loadedLevelName);
		Assert.Equal(3, cm.GetState());
		Assert.InRange(cm.timer, 0.4f, 1.5f);

		UnityEngine.Object.Destroy(cm.gameObject);
		cm = UnityEngine.Object.Instantiate(ManagerPrefab().gameObject).GetComponent<ChallengeManager>();
		cm.Initialize(new Vector2(1, 2), "RunEasy1", 3);
		gm.CreateTransition(-7, -1, "");
		Travel();
		cm.SetState(ChallengeState.Active);
		Engine.Step(30);
		gm.CreateTransition(-7, -1, "");      // quitting, as the pause menu's back does
		Travel();
		Assert.Equal("MenuChallenge", Application.loadedLevelName);
		Assert.Equal(-1f, cm.timer);
		Assert.Empty(Engine.Exceptions);
	}
}
