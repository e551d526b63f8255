using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Each test starts from the engine stand-in's reset, with its own empty data folder.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Directory.CreateDirectory(dataPath);
		Engine.DataPath = dataPath;
		Engine.Reset();
		UnityEngine.Random.seed = 1;
		SaveManager.saveFile = new SaveFile();
	}

	// A scene object with these components, inspector values set by the caller before Awake runs.
	protected static GameObject Make(string name, Action<GameObject> setup, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		setup?.Invoke(go);
		go.SetActive(true);
		return go;
	}

	// A child of parent with these components, added before any of them wakes.
	protected static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.parent = parent.transform;
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		go.SetActive(true);
		return go;
	}

	// The level transition prefab, as GameManager.CreateTransition instantiates it: a root holding the
	// LevelTransition with its texts, skeletons and emblems.
	protected static GameObject TransitionPrefab()
	{
		GameObject root = new GameObject("Transition");
		root.SetActive(false);
		LevelTransition t = Child(root, "Screen", typeof(MeshRenderer), typeof(LevelTransition)).GetComponent<LevelTransition>();
		GameObject text = Child(root, "Text", typeof(TextMesh), typeof(MeshRenderer), typeof(LocalizedText));
		t.transitionText = text.GetComponent<TextMesh>();
		t.transitionLocalization = text.GetComponent<LocalizedText>();
		t.colourmasterLocalization = Child(root, "CMText", typeof(TextMesh), typeof(MeshRenderer), typeof(LocalizedText)).GetComponent<LocalizedText>();
		t.hueObject = Child(root, "Hue", typeof(MeshRenderer), typeof(SkeletonAnimation), typeof(AnimationSetter));
		t.valObject = Child(root, "Val", typeof(MeshRenderer), typeof(SkeletonAnimation), typeof(AnimationSetter));
		t.skull = Child(root, "Skull", typeof(SpriteRenderer), typeof(Animator));
		t.colourmaster = Child(root, "Colourmaster", typeof(MeshRenderer));
		t.runteam = Child(root, "Runteam", typeof(MeshRenderer));
		foreach (GameObject emblem in new[] { t.skull, t.colourmaster, t.runteam })
		{
			emblem.GetComponent<Renderer>().enabled = false;
		}
		Engine.Register(null, root);
		root.SetActive(true);
		return root;
	}

	// A player as the spawner makes it: both skeletons under it, the costume's one shown; setup runs before it wakes.
	protected static MovementController Player(int num, Vector3 position, Action<GameObject> setup = null)
	{
		GameObject player = Make("Player" + num, go => {
			go.tag = "Player";
			go.layer = LayerMask.NameToLayer("Player");
			go.transform.position = position;
			foreach (string skeleton in new[] { "HueSprite", "ValSprite" })
			{
				GameObject sprite = new GameObject(skeleton);
				sprite.SetActive(false);
				sprite.transform.parent = go.transform;
				sprite.AddComponent<MeshRenderer>();
				sprite.AddComponent<SkeletonAnimation>();
				sprite.AddComponent<Animator>();
				sprite.AddComponent<AnimationSetter>();
				sprite.SetActive(true);
			}
			MovementController mc = go.GetComponent<MovementController>();
			mc.playerNum = num;
			mc.sprite = go.transform.Find("HueSprite").GetComponent<MeshRenderer>();
			mc.collider = go.GetComponent<BoxCollider>();
			setup?.Invoke(go);
		}, typeof(Rigidbody), typeof(BoxCollider), typeof(MovementController), typeof(PlayerInput));
		return player.GetComponent<MovementController>();
	}

	public void Dispose()
	{
		Engine.Reset();
		Directory.Delete(dataPath, true);
	}
}
