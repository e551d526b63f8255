/*
 * Tests the colour-master mode and the pause menu. The prefabs are built from bare GameObjects and
 * registered with Engine. Simulated touches, key presses and frame steps drive play. Each test
 * then asserts cooldowns, backplane choice, the run result, time scale or the loaded scene, and
 * most end by checking that Engine logged no exceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ColourMasterAndPauseTests : GameTest
{
	/// <summary>
	/// Builds an object with the given components and registers it with Engine, the form given to
	/// game fields whose objects later appear as "(Clone)".
	/// </summary>
	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = Make(name, null, components);
		Engine.Register(null, go);
		return go;
	}

	// The colour master prefab: a root, the icon menu (its animator) holding the master and two icons,
	// each icon with its cooldown cover.
	static GameObject ColourMasterPrefab(GameObject right)
	{
		// The root stays inactive while children and fields are set up, so components whose Awake
		// Unity defers on inactive objects see the assigned fields once it is activated at the
		// end.
		GameObject root = new GameObject("ColourMasterRoot");
		root.SetActive(false);
		GameObject menu = Child(root, "Menu", typeof(Animator));
		ColourMaster master = Child(menu, "Master", typeof(ColourMaster)).GetComponent<ColourMaster>();
		master.parentAnimator = menu.GetComponent<Animator>();
		master.bombPrefab = Prefab("Bomb", typeof(SphereCollider));
		master.reticle = Prefab("Reticle", typeof(SpriteRenderer), typeof(MoveTowards));
		master.controlsSwapParticleObject = Prefab("Swap");
		master.backPlaneRightPrefab = right;
		foreach (MasterFunctions function in new[] { MasterFunctions.reverseControls, MasterFunctions.lightning })
		{
			GameObject icon = Child(menu, function.ToString(), typeof(SpriteRenderer), typeof(BoxCollider), typeof(ColourMasterGUI));
			// Lightning sits at x 4 and reverse controls at x -4, so the drag below starts from
			// the reverse icon's own position.
			icon.transform.localPosition = new Vector3(function == MasterFunctions.lightning ? 4 : -4, 0, 0);
			Child(icon, "Cover", typeof(SpriteRenderer));
			ColourMasterGUI gui = icon.GetComponent<ColourMasterGUI>();
			gui.function = function;
			// No initial cooldown makes both icons usable at once; the three-unit cooldown is what
			// the 30-step check later relies on.
			gui.initialCooldownTime = 0;
			gui.cooldownTime = 3;
		}
		Engine.Register(null, root);
		root.SetActive(true);
		return root;
	}

	/// <summary>
	/// Projects a world point through the pad camera to screen coordinates with z cleared, sets the
	/// mouse there pressed or released, and steps one frame; a drag is a press, a held move, then a
	/// release.
	/// </summary>
	static void Touch(Camera pad, Vector3 world, bool down)
	{
		Vector3 screen = pad.WorldToScreenPoint(world);
		Engine.SetMouse(new Vector3(screen.x, screen.y, 0), down);
		Engine.Step();
	}

	[Fact]
	public void ColourMasterDragsPowersWithCooldownsSwipesBackplaneAndRunTeamWins()
	{
		GameObject right = Prefab("Right", typeof(MeshRenderer), typeof(Animator), typeof(BackPlane));
		GameObject checkpoint = null;
		Camera pad = null;
		Level(10, 4, 3, () => {
			gm.colourMasterPrefab = ColourMasterPrefab(right);
			Spawnpoint(-3, 0);
			Spawnpoint(3, 0);
			checkpoint = Make("Checkpoint", null, typeof(BoxCollider), typeof(Checkpoint));
			// An orthographic camera of size 13 at z -10 keeps the icons and the points near y -4
			// on screen.
			pad = Make("_PadCamera", go => { go.GetComponent<Camera>().orthographic = true; go.GetComponent<Camera>().orthographicSize = 13; go.transform.position = new Vector3(0, 0, -10); }, typeof(Camera)).GetComponent<Camera>();
		});
		Engine.Step();
		MovementController[] runners = UnityEngine.Object.FindObjectsOfType<MovementController>().OrderBy(m => m.playerNum).ToArray();
		Assert.Equal(new[] { 1, 2 }, runners.Select(m => m.playerNum));
		ColourMasterGUI[] icons = UnityEngine.Object.FindObjectsOfType<ColourMasterGUI>().OrderBy(i => i.function).ToArray();
		// Sorting by function puts lightning before reverseControls, hence the swapped indices.
		ColourMasterGUI reverse = icons[1], lightning = icons[0];

		// Drag the reverse-controls icon into the level and drop it.
		Touch(pad, reverse.transform.position, true);
		Touch(pad, new Vector3(0, -4, 0), true);
		Touch(pad, new Vector3(0, -4, 0), false);
		Assert.Same(Camera.main.transform, GameObject.Find("Swap(Clone)").transform.parent);
		// Dropping one power puts both icons on cooldown; after 30 steps only lightning is usable
		// again.
		Assert.False(reverse.Usable());
		Assert.False(lightning.Usable());
		Engine.Step(30);
		Assert.True(lightning.Usable());
		Assert.False(reverse.Usable());

		// A quick swipe to the right turns the backplanes right.
		Touch(pad, new Vector3(-6, -4, 0), true);
		Touch(pad, new Vector3(2, -4, 0), true);
		Touch(pad, new Vector3(2, -4, 0), false);
		Assert.Same(right, levelManager.GetComponent<LevelManager>().backplane);

		// One runner reaches the checkpoint, the other falls behind: the run team wins.
		Engine.SendMessageTo(checkpoint, "OnTriggerEnter", runners[0].collider);
		Engine.Step();
		Assert.True(LevelTransition.instance == null);
		runners[1].transform.position = new Vector3(-40, 0, 0);
		Engine.Step(3);
		Assert.Equal(-11, LevelTransition.instance.playerNumber);
		Assert.Equal(0, gm.getScore(0));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void UsingAPaintIconStartsTheOtherPaintIconsAndOneWithNoCooldownStaysUsable()
	{
		// Makes a standalone paint-brush icon with the given cooldown and no initial cooldown.
		ColourMasterGUI Paint(float cooldownTime) => Make("Paint", go => {
			ColourMasterGUI gui = go.GetComponent<ColourMasterGUI>();
			gui.function = MasterFunctions.paintBrush;
			gui.initialCooldownTime = 0;
			gui.cooldownTime = cooldownTime;
		}, typeof(ColourMasterGUI)).GetComponent<ColourMasterGUI>();
		ColourMasterGUI free = Paint(0), timed = Paint(3);
		Engine.Step();
		// Using the zero-cooldown icon puts the timed one on cooldown while the used one stays
		// usable.
		free.Use();
		Assert.True(free.Usable());
		Assert.False(timed.Usable());
	}

	[Fact]
	public void StartPausesAndResumesBackLeavesForMenuJumpRestartsChallenge()
	{
		ChallengeManager challenge = Make("Challenge", null, typeof(TextMesh), typeof(MeshRenderer), typeof(ChallengeManager)).GetComponent<ChallengeManager>();
		challenge.Initialize(Vector2.zero, "RunEasy1", 0);
		Engine.Step();
		Level(10, 1, 2, () => { Spawnpoint(-3, 0); Spawnpoint(3, 0); });
		gm.pausePrefab = Prefab("Pause");
		gm.pauseBackPrefab = Prefab("PauseBack");
		// The challenge is running when pause opens, so Jump restarts it instead of leaving.
		challenge.SetState(ChallengeState.Running);
		Engine.Step();

		// Return toggles pause: time scale 0, the pause clone and options music, then back.
		Engine.Press(KeyCode.Return);
		Engine.Step();
		Assert.Equal(0, Time.timeScale);
		Assert.NotNull(GameObject.Find("Pause(Clone)"));
		Assert.Equal("OptionsMenu", MusicManager.GetWhatIsPlaying());
		Engine.Press(KeyCode.Return);
		Engine.Step();
		Assert.Equal(1, Time.timeScale);
		Assert.Null(GameObject.Find("Pause(Clone)"));

		// In a challenge, Jump while paused restarts: everyone dies and play goes on.
		Engine.Press(KeyCode.Return);
		Engine.Step();
		Engine.Press(KeyCode.Z);
		Engine.Step();
		Assert.Equal(1, Time.timeScale);
		Assert.False(InputParser.pause);
		Assert.All(gm.playersAlive.Take(2), Assert.False);

		// Outside a challenge, Back asks and Jump confirms: a black transition to the menu.
		UnityEngine.Object.Destroy(challenge.gameObject);
		Engine.Step();
		Engine.Press(KeyCode.Return);
		Engine.Step();
		Engine.Press(KeyCode.C);
		Engine.Step();
		Assert.NotNull(GameObject.Find("PauseBack(Clone)"));
		Assert.Null(GameObject.Find("Pause(Clone)"));
		Engine.Press(KeyCode.Z);
		Engine.Step(150);
		Assert.Equal("MenuPress", Application.loadedLevelName);
		Assert.Empty(Engine.Exceptions);
	}
}
