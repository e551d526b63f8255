/*
 * Gives every test a fresh start. The constructor makes an empty temp data folder, points Engine
 * at it, resets Engine, seeds Random and returns the game assembly's statics to their starting
 * values. Dispose resets Engine again and deletes the folder. The builders (Make, Child, Prefab)
 * create objects inactive, wire them, then activate them, so each component wakes with its fields
 * already set. Boot, Level, Scene and CharacterSelectScene build on those builders to fill gm,
 * levelManager, slots and readyOffline. A derived test therefore calls one of them before it
 * touches those fields.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Each test starts from the engine stand-in's reset, with its own empty data folder.
/// </summary>
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// The GUID in "N" format is 32 hex digits with no hyphens, so every test instance gets its own
	/// folder under the shared game-tests directory.
	/// </summary>
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		// The folder exists before Engine.DataPath points at it, so a save made during the
		// constructor, such as SaveManager.FileSave in a derived test, has somewhere to go.
		Directory.CreateDirectory(dataPath);
		Engine.DataPath = dataPath;
		Engine.Reset();
		// The seed is set before FreshProcess, so a static initialiser that draws from Random sees
		// the same sequence on every run.
		UnityEngine.Random.seed = 1;
		FreshProcess();
	}

	// The game's static state as a new process has it: every static field of the game's own classes back to
	// its default, then their static initialisers run again.
	protected static void FreshProcess()
	{
		// Only static fields a type declares itself are reset, so each field is handled once, on
		// its own type.
		const System.Reflection.BindingFlags statics = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
		foreach (Type type in typeof(GameManager).Assembly.GetTypes())
		{
			// An open generic definition's statics exist only per constructed type and cannot be
			// set through the definition, so such types are passed over.
			if (type.IsGenericTypeDefinition)
			{
				continue;
			}
			foreach (System.Reflection.FieldInfo field in type.GetFields(statics))
			{
				// Const fields have no storage and readonly fields are left to the loop's
				// initialiser rerun, so only writable statics are cleared here.
				if (!field.IsLiteral && !field.IsInitOnly)
				{
					// Activator.CreateInstance gives the zero value of a value type, e.g. 0 for an
					// int or false for a bool; reference fields become null.
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
				}
			}
			// TypeInitializer is null for a type with no static constructor and no static field
			// initialisers, so only types that set statics are rerun. Types come in GetTypes
			// order, so an initialiser that reads another type's statics sees them reset only if
			// that type came earlier.
			if (type.TypeInitializer != null)
			{
				// Reflection runs a type initialiser only once; a call emitted to it runs it again.
				System.Reflection.Emit.DynamicMethod rerun = new System.Reflection.Emit.DynamicMethod("rerun", null, Type.EmptyTypes, type.Module, true);
				// The owner module and skipVisibility true let the emitted body call the private
				// static constructor. The body is just that call and a return, invoked once at
				// once.
				System.Reflection.Emit.ILGenerator il = rerun.GetILGenerator();
				il.Emit(System.Reflection.Emit.OpCodes.Call, type.TypeInitializer);
				il.Emit(System.Reflection.Emit.OpCodes.Ret);
				((Action)rerun.CreateDelegate(typeof(Action)))();
			}
		}
	}

	// A scene object with these components, inspector values set by the caller before Awake runs.
	protected static GameObject Make(string name, Action<GameObject> setup, params Type[] components)
	{
		GameObject go = new GameObject(name);
		// Components are added while inactive so none wakes before setup runs. setup may be null,
		// and an empty component list gives a bare object, as Spawnpoint uses.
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
		// The parent is set before activation. When parent is itself inactive, as the transition
		// root is, the child stays inactive in the hierarchy until the parent activates, so the
		// caller can wire fields first.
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
		// The root is still inactive, so LevelTransition does not wake until root.SetActive below,
		// after every text, skeleton and emblem field is assigned.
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
		// The three emblems start with their renderers off; only these three are hidden.
		foreach (GameObject emblem in new[] { t.skull, t.colourmaster, t.runteam })
		{
			emblem.GetComponent<Renderer>().enabled = false;
		}
		Engine.Register(null, root);
		root.SetActive(true);
		return root;
	}

	protected GameManager gm;
	protected GameObject levelManager;

	// The boot scene (host/BootScene.cs) run until the splash is gone and input is free; a caller that
	// changes a boot object before it starts sets the scene up first.
	protected GameManager Boot()
	{
		// Setup runs only when no GameManager exists yet. A caller that already ran
		// BootScene.Setup and changed boot objects, as the character-select tests do with the
		// costumes, keeps those changes.
		if (!GameManager.instance)
		{
			BootScene.Setup();
		}
		Engine.Step(150);
		// The returned manager is also stored in gm for the helpers and tests that read it.
		return gm = GameManager.instance;
	}

	// The boot's game manager as the menus leave it, with `players` ready and the transition and player
	// prefabs, then build-list scene `scene` loaded with what a level holds: camera, _LevelManager and what
	// `build` adds.
	protected GameManager Level(int scene, int mode, int players = 2, Action build = null, Action<LevelManager> setup = null)
	{
		foreach (string song in new[] { "MainLoop", "OptionsMenu" })
		{
			// Each clip is 44100 samples at 44100 Hz in one channel, so each song is one second
			// long; they are registered before boot.
			Engine.Register("Music/" + song, AudioClip.Create(song, 44100, 1, 44100, false));
		}
		Boot();
		gm.transition = TransitionPrefab();
		gm.GetComponent<PlayerSpawner>().playerObject = PlayerPrefab();
		gm.currentMusic = "MainLoop";
		// With the default of 2, players 0 and 1 are marked ready.
		for (int i = 0; i < players; i++)
		{
			gm.GetComponent<CostumesManager>().SetReadyPlayers(i, true);
		}
		gm.gameMode = mode;
		// The play list is scene 3, the requested scene, then the victory screen.
		gm.playList = new[] { 3, scene, gm.victoryScreenNumber };
		gm.playListLength = 1;
		gm.levelCount = 2;
		// Objects made in SceneLoading belong to the loading scene. setup runs inside Make's
		// setup, so LevelManager sees its values before it wakes.
		Engine.SceneLoading = (index, name) => {
			Make("Main Camera", go => { go.tag = "MainCamera"; go.GetComponent<Camera>().orthographic = true; go.GetComponent<Camera>().orthographicSize = 13; go.transform.position = new Vector3(0, 0, -10); }, typeof(Camera));
			levelManager = Make("_LevelManager", go => {
				PowerupsController powerups = go.GetComponent<PowerupsController>();
				// Nine entries, one per player slot, matching the nine character-select slots.
				powerups.extraPunch = new bool[9];
				powerups.backwardsPunch = new bool[9];
				setup?.Invoke(go.GetComponent<LevelManager>());
			}, typeof(LevelManager), typeof(PowerupsController));
			build?.Invoke();
		};
		Engine.LoadNow(scene);
		// Cleared after the load so a later LoadNow does not add a second camera and level
		// manager.
		Engine.SceneLoading = null;
		return gm;
	}

	/// <summary>
	/// Indexed by playerNum; each slot is stored from inside Make's setup, before its
	/// CharacterSelect wakes.
	/// </summary>
	protected readonly CharacterSelect[] slots = new CharacterSelect[9];
	protected MenuObjectRunbow readyOffline;

	// Scene 3 as the character select scene holds it: nine slots, the start/not-enough items and the online assets.
	protected void CharacterSelectScene()
	{
		for (int p = 0; p < 9; p++)
		{
			int num = p;
			GameObject slot = Make("Slot" + p, g =>
			{
				g.tag = "Player";
				CharacterSelect cs = slots[num] = g.GetComponent<CharacterSelect>();
				cs.playerNum = num;
				Child(g, "SpriteHue", typeof(MeshRenderer), typeof(SkeletonAnimation), typeof(AnimationSetter));
				Child(g, "SpriteVal", typeof(MeshRenderer), typeof(SkeletonAnimation), typeof(AnimationSetter));
				cs.nameText = Child(g, "Name", typeof(MeshRenderer), typeof(TextMesh), typeof(LocalizedText)).GetComponent<TextMesh>();
				cs.readySign = Child(g, "Ready", typeof(MeshRenderer), typeof(TextMesh), typeof(LocalizedText));
				cs.animatedController = Child(g, "Controller", typeof(ControllerAppearance));
				ControllerAppearance ca = cs.animatedController.GetComponent<ControllerAppearance>();
				ca.channel = Child(cs.animatedController, "Channel", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
				ca.controller = Child(cs.animatedController, "Pad", typeof(SpriteRenderer), typeof(Animator)).GetComponent<SpriteRenderer>();
			}, typeof(PhotonView), typeof(CharacterSelect));
		}
		// Each -1 in the playList becomes one generated level between a leading 3 and a trailing
		// 20. For example {-1, -1, -1} gives {3, 10, 10, 10, 20}, so this item's {-1, -1} gives
		// four entries, which the start test checks at index 0 and index 3.
		readyOffline = Make("ReadyOffline", g => { MenuObjectRunbow r = g.GetComponent<MenuObjectRunbow>(); r.request = r.createPlayList = r.activateWithMenuNext = true; r.playList = new[] { -1, -1 }; }, typeof(MeshRenderer), typeof(MenuObjectRunbow)).GetComponent<MenuObjectRunbow>();
		// Left without setup; tests find it by name with GameObject.Find and read whether it is
		// selected.
		Make("NotEnoughPlayers", null, typeof(MeshRenderer), typeof(MenuObject));
		Make("ReadyOnlineKeep", null, typeof(MenuObjectRunbow));   // it starts the online match
		Make("ReadyOnlineSwitch", null, typeof(MenuObject));
		Make("ReadyOnlineBackground", null, typeof(MeshRenderer));
		Make("OnlineAssetsHandler", null);
		Make("Password", null, typeof(TextMesh), typeof(MeshRenderer));
	}

	// A player prefab as "Prefabs/Player": body, input, the Hue skeleton and its death bursts.
	protected static GameObject PlayerPrefab()
	{
		GameObject player = new GameObject("Player");
		player.SetActive(false);
		player.tag = "Player";
		// Layers are looked up by name, so the object lands on whatever index the "Player" layer
		// has.
		player.layer = LayerMask.NameToLayer("Player");
		foreach (Type type in new[] { typeof(PhotonView), typeof(Rigidbody), typeof(BoxCollider), typeof(PlayerInput), typeof(MovementController) })
		{
			player.AddComponent(type);
		}
		GameObject hue = new GameObject("HueSprite");
		hue.transform.parent = player.transform;
		hue.AddComponent<MeshRenderer>();
		hue.AddComponent<SkeletonAnimation>();
		hue.AddComponent<Animator>();
		hue.AddComponent<AnimationSetter>();
		MovementController mc = player.GetComponent<MovementController>();
		mc.sprite = hue.GetComponent<MeshRenderer>();
		mc.collider = player.GetComponent<Collider>();
		GameObject burst = new GameObject("Burst");
		burst.AddComponent<ParticleSystem>();
		Engine.Register(null, burst);
		// One burst object serves as both death particle prefabs.
		mc.deathParticles1 = mc.deathParticles2 = burst;
		GameObject cursor = new GameObject("Cursor");
		cursor.AddComponent<SpriteRenderer>();
		GameObject face = new GameObject("Face");
		face.AddComponent<MeshRenderer>();
		face.AddComponent<SkeletonAnimation>();
		face.AddComponent<AnimationSetter>();
		Engine.Register(null, face);
		cursor.AddComponent<LookAtPlayer>().hueFace = face;
		// The same face object is used for both the Hue and the Val face.
		cursor.GetComponent<LookAtPlayer>().valFace = face;
		cursor.AddComponent<ColoredObject>();
		Engine.Register(null, cursor);
		mc.outOfScreenCursor = cursor;
		// Registered under "Prefabs/Player" while still inactive, then activated and also returned
		// for PlayerSpawner.playerObject.
		Engine.Register("Prefabs/Player", player);
		player.SetActive(true);
		return player;
	}

	/// <summary>
	/// Only a tag and a position; the object has no components.
	/// </summary>
	protected static GameObject Spawnpoint(float x, float y) => Make("Spawnpoint", go => { go.tag = "Spawnpoint"; go.transform.position = new Vector3(x, y, 0); });


	protected static Color[] Palette(float blue)
	{
		// Ten colours with red stepping by 0.1 from 0 to 0.9, green 0.5 and the given blue.
		// Palette(0) and Palette(1) differ only in blue.
		Color[] palette = new Color[10];
		for (int i = 0; i < palette.Length; i++)
		{
			palette[i] = new Color(i / 10f, 0.5f, blue, 1);
		}
		return palette;
	}

	// The boot's game manager, its Hue and Val looks with these palettes, then build-list scene `level` with a
	// camera, level manager and a floor whose top is y = 0.
	protected void Scene(int level = 10)
	{
		Boot();
		Costume[] costumes = gm.GetComponent<CostumesManager>().costumes;
		costumes[0].palette = Palette(0);
		costumes[1].palette = Palette(1);
		// Scene loads the level directly with no SceneLoading hook; the camera, level manager and
		// floor are added after the load.
		Engine.LoadNow(level);
		Make("Main Camera", go => { go.tag = "MainCamera"; go.GetComponent<Camera>().orthographic = true; go.transform.position = new Vector3(0, 0, -10); }, typeof(Camera));
		Make("_LevelManager", go => {
			go.GetComponent<PowerupsController>().extraPunch = new bool[9];
		}, typeof(LevelManager), typeof(PowerupsController));
		// The floor is centred at y = -0.5 with height 1, so it spans y -1..0 and x -30..30.
		Floor(new Vector3(0, -0.5f, 0), new Vector3(60, 1, 1));
	}

	protected static GameObject Floor(Vector3 position, Vector3 size, Transform parent = null)
	{
		GameObject floor = new GameObject("Floor");
		floor.layer = LayerMask.NameToLayer("Platform");
		// The parent is set before the position, so the position is in world space; a null parent
		// leaves the floor at the scene root.
		floor.transform.parent = parent;
		floor.transform.position = position;
		floor.AddComponent<BoxCollider>().size = size;
		return floor;
	}

	// A prefab asset (inactive while built, so nothing wakes).
	protected static GameObject Prefab(string name, Action<GameObject> setup, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		setup?.Invoke(go);
		// Registered with Engine while inactive, like the transition root, then activated and
		// returned.
		Engine.Register(null, go);
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// Every attack pushes with force 8 along (1, 1) at unit scale; only its timings vary.
	/// </summary>
	static Punch.Attack Attack(float windup, float active, float cooldown) =>
		new Punch.Attack { windup = windup, active = active, cooldown = cooldown, scale = Vector2.one, forceDir = new Vector2(1, 1), force = 8 };

	// The player prefab as the code looks it up: skeletons named HueSprite/ValSprite, punch, particles, cursor, ghost.
	protected static MovementController Player(int num, Vector3 position, Action<MovementController> setup = null)
	{
		GameObject punch = Prefab("Punch", go => {
			go.GetComponent<BoxCollider>().isTrigger = true;
			Punch p = go.GetComponent<Punch>();
			// Five attacks: two quick ones with no windup, two with 0.1 windup, and a last one
			// with the longest windup (0.2) and cooldown (0.4).
			p.attackType = new[] { Attack(0, 0.1f, 0.2f), Attack(0, 0.1f, 0.2f), Attack(0.1f, 0.2f, 0.2f), Attack(0.1f, 0.2f, 0.2f), Attack(0.2f, 0.2f, 0.4f) };
			p.particle = Prefab("Spark", null);
		}, typeof(BoxCollider), typeof(Rigidbody), typeof(MeshRenderer), typeof(Punch));
		GameObject cursor = Prefab("OOSArrow", go => {
			go.GetComponent<LookAtPlayer>().hueFace = Prefab("HueFace", null, typeof(MeshRenderer), typeof(SkeletonAnimation), typeof(AnimationSetter));
			go.GetComponent<LookAtPlayer>().valFace = Prefab("ValFace", null, typeof(MeshRenderer), typeof(SkeletonAnimation), typeof(AnimationSetter));
		}, typeof(SpriteRenderer), typeof(LookAtPlayer), typeof(ColoredObject));
		GameObject ghost = Prefab("Ghost", go => {
			Child(go, "GhostHue", typeof(MeshRenderer), typeof(SkeletonAnimation), typeof(AnimationSetter));
			Child(go, "GhostVal", typeof(MeshRenderer), typeof(SkeletonAnimation), typeof(AnimationSetter));
			go.GetComponent<TimeMove>().movements = new[] { new TimeMovement { linearMovement = new LinearMovement { direction = new Vector3(5, 5, 0) }, circularMovement = new CircularMovement() } };
			// The ghost's TimeMove starts disabled, so the ghost does not move until something
			// enables it.
			go.GetComponent<TimeMove>().enabled = false;
		}, typeof(TimeMove));

		GameObject player = new GameObject("Player" + num);
		player.SetActive(false);
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Player");
		player.transform.position = position;
		GameObject hue = Child(player, "HueSprite", typeof(MeshRenderer), typeof(SkeletonAnimation), typeof(Animator), typeof(AnimationSetter));
		// Only the Val skeleton is marked female.
		Child(player, "ValSprite", typeof(MeshRenderer), typeof(SkeletonAnimation), typeof(Animator), typeof(AnimationSetter)).GetComponent<AnimationSetter>().female = true;
		BoxCollider box = player.AddComponent<BoxCollider>();
		box.size = new Vector3(1, 2, 1);
		player.AddComponent<Rigidbody>();
		MovementController mc = player.AddComponent<MovementController>();
		player.AddComponent<PlayerInput>();
		mc.playerNum = num;
		mc.collider = box;
		mc.sprite = hue.GetComponent<MeshRenderer>();
		mc.punchObj = punch;
		mc.outOfScreenCursor = cursor;
		mc.ghost = ghost;
		mc.runningParticles = mc.landingParticles = Prefab("Dust", null);
		mc.deathParticles1 = mc.deathParticles2 = Prefab("Burst", null, typeof(ParticleSystem));
		mc.walkSpeed = 2;
		mc.maxWalk = 6;
		mc.maxFall = 20;
		mc.jumpStrength = 10;
		// setup runs before activation, so MovementController wakes with any speeds or fields the
		// caller overrides.
		setup?.Invoke(mc);
		player.SetActive(true);
		return mc;
	}

	// A player as the spawner makes it: both skeletons under it, the costume's one shown; setup runs before it wakes.
	protected static MovementController SpawnedPlayer(int num, Vector3 position, Action<GameObject> setup = null)
	{
		// Each call builds a new player; the punch, cursor and particle prefabs come from the
		// caller's setup, not from this helper.
		GameObject player = Make("Player" + num, go => {
			go.tag = "Player";
			go.layer = LayerMask.NameToLayer("Player");
			go.transform.position = position;
			foreach (string skeleton in new[] { "HueSprite", "ValSprite" })
			{
				GameObject sprite = new GameObject(skeleton);
				// The skeleton children are activated while the player is still inactive, so they
				// wake with the player, not before it.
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
			// The caller's setup runs after the player number, sprite and collider are set, so it
			// can read or override them.
			setup?.Invoke(go);
		}, typeof(Rigidbody), typeof(BoxCollider), typeof(MovementController), typeof(PlayerInput));
		return player.GetComponent<MovementController>();
	}

	public void Dispose()
	{
		// Engine is reset before the folder is deleted; the recursive delete also removes any save
		// files the test wrote.
		Engine.Reset();
		Directory.Delete(dataPath, true);
	}
}
