/*
 * Drives the level's powerup controller and the colour system through facts that build a scene in
 * the test engine, step frames or send trigger messages, assert on component state, and end by
 * checking that Engine.Exceptions stayed empty. Level boots the game, loads scene 16 and adds a
 * camera, an icon template, a floor, a particle template and a _LevelManager whose
 * PowerupsController gets defaults that a caller's setup may then override. Box, Back and
 * ColourPlatform add powerup boxes, back planes and coloured platforms. Shown turns the texture on
 * a player's newest icon back into a powerup type, so the roll facts can see what was given.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PowerupAndColourTests : GameTest
{
	/// <summary>
	/// Colours the facts expect for back and platform numbers 0 to 3; for example, number 1 should
	/// come out as Color.blue on both the back plane and the platform.
	/// </summary>
	static readonly Color[] Palette = { Color.red, Color.blue, Color.green, Color.yellow };

	// A running level (scene 16) from the boot, with its colour palettes, camera and level manager object.
	PowerupsController Level(int gameMode, System.Action<PowerupsController> setup = null)
	{
		Boot();
		gm.gameMode = gameMode;
		// Costume 0 gets ten distinct reds, entry i being (i/10, 0, 0, 1), so entry 3 is (0.3, 0,
		// 0, 1).
		gm.GetComponent<CostumesManager>().costumes[0].palette = Enumerable.Range(0, 10).Select(i => new Color(i / 10f, 0, 0, 1)).ToArray();
		Engine.LoadNow(16);
		// Orthographic size 13 is the baseline that the camera-inverse fact expects to see negated
		// to -13 and then restored.
		Make("Main Camera", go => { go.tag = "MainCamera"; go.GetComponent<Camera>().orthographic = true; go.GetComponent<Camera>().orthographicSize = 13; go.transform.position = new Vector3(0, 0, -10); },
			typeof(Camera), typeof(QuickGreyscale), typeof(AudioHighPassFilter));
		// Greyscale starts off, so the grayScale powerup can be seen turning it on and the
		// lightning step can be seen turning it off again.
		Camera.main.GetComponent<QuickGreyscale>().enabled = false;
		// Shown reads textures[0] of each icon's TextureFastSwitch, so this array must have at
		// least one slot; the two switch times match its two entries.
		GameObject icon = Prefab("Icon", typeof(MeshRenderer), typeof(TextureFastSwitch), typeof(Suicide), typeof(SpriteFlicker));
		icon.GetComponent<TextureFastSwitch>().textures = new Texture[2];
		icon.GetComponent<TextureFastSwitch>().secondsForChange = new[] { 1f, 1f };
		icon.GetComponent<Suicide>().seconds = 5;
		// A floor on the Platform layer at y = -1, 40 units wide, so every player spawned between
		// x = -10 and x = 6 has ground under it.
		Make("Floor", go => { go.layer = LayerMask.NameToLayer("Platform"); go.transform.position = Vector3.down; go.GetComponent<BoxCollider>().size = new Vector3(40, 1, 4); }, typeof(BoxCollider));
		GameObject particles = Prefab("Particles", typeof(ParticleSystem));
		return Make("_LevelManager", go => {
			LevelManager lm = go.GetComponent<LevelManager>();
			// The level manager stays off by default; the roll fact turns it back on in its setup
			// because ranking players in a run depends on it.
			lm.enabled = false;
			PowerupsController pc = go.GetComponent<PowerupsController>();
			// Ten boxes may be live at once; the first fact lowers this to 2 and expects only two
			// of its three boxes to stay active.
			pc.howManyPowerups = 10;
			pc.respawnSeconds = 1;
			// extraPunch is indexed by player number, so it must cover the highest number a fact
			// uses (player 5 in the look fact).
			pc.extraPunch = new bool[9];
			pc.imgObject = icon;
			// All ten textures start null, and Array.IndexOf would then find index 0 for any icon;
			// facts that call Shown replace them with distinct textures.
			pc.powerupTextures = new Texture[10];
			// Every effect spawns the same particle template, since no fact inspects these
			// effects' visuals.
			pc.lightningObject = pc.electrifiedHueObject = pc.electrifiedValObject = pc.shockParticlesObject = pc.whiteScreenObject = particles;
			pc.timeSlowParticleObject = pc.switchParticleObject = pc.grayScaleParticleObject = pc.mimicryParticleObject = pc.cameraInverseParticleObject = particles;
			// Setup runs after the defaults above, so anything it sets wins over them.
			setup?.Invoke(pc);
		}, typeof(LevelManager), typeof(PowerupsController)).GetComponent<PowerupsController>();
	}

	/// <summary>
	/// Builds a template object and registers it with the engine under a null path; icon,
	/// particles, dust and splash are made this way.
	/// </summary>
	static GameObject Prefab(string name, params System.Type[] components)
	{
		GameObject go = Make(name, null, components);
		Engine.Register(null, go);
		return go;
	}

	/// <summary>
	/// Each box gets its own new "Powerups" parent object and the "Powerup" tag, and setup runs
	/// only after the box has been tagged, parented and placed.
	/// </summary>
	static PowerupBox Box(Vector3 position, System.Action<PowerupBox> setup = null)
	{
		GameObject holder = new GameObject("Powerups");
		return Make("Box", go => {
			go.tag = "Powerup";
			go.transform.parent = holder.transform;
			go.transform.position = position;
			PowerupBox box = go.GetComponent<PowerupBox>();
			setup?.Invoke(box);
		}, typeof(MeshRenderer), typeof(BoxCollider), typeof(PhotonView), typeof(PowerupBox)).GetComponent<PowerupBox>();
	}

	[Fact]
	public void TouchedBoxHidesGivesItsPowerupAndRespawns()
	{
		PowerupsController pc = Level(0, p => p.howManyPowerups = 2);
		MovementController player = SpawnedPlayer(0, Vector3.zero);
		// Three boxes at x = 0, 5 and 10, each handing out speedBoost on contact, while
		// howManyPowerups allows only two to be live.
		PowerupBox[] boxes = Enumerable.Range(0, 3).Select(i => Box(new Vector3(i * 5, 0, 0), b => { b.onContact = true; b.specificPowerup = PowerupTypes.speedBoost; })).ToArray();
		Engine.Step(2);
		Assert.Equal(2, boxes.Count(b => b.GetComponent<Collider>().enabled));

		// Touches one of the two live boxes; a hidden box would not react to the trigger.
		PowerupBox box = boxes.First(b => b.GetComponent<Collider>().enabled);
		float walk = player.maxWalk;
		Engine.SendMessageTo(box.gameObject, "OnTriggerEnter", player.collider);
		Assert.False(box.GetComponent<Renderer>().enabled);
		Assert.False(box.GetComponent<Collider>().enabled);
		// 55 frames are enough here for the boost to double maxWalk and for the one-second respawn
		// to bring the box back.
		Engine.Step(55);
		Assert.Equal(walk * 2, player.maxWalk);
		Assert.True(box.GetComponent<Collider>().enabled);
		Assert.True(box.GetComponent<Renderer>().enabled);

		// A local game with no network manager and no room: the box still comes back.
		Object.Destroy(GameObject.Find("_NetworkManager"));
		// The box must still respawn with the network manager gone and offline mode off, the case
		// of a local game without a room.
		PhotonNetwork.offlineMode = false;
		Engine.Step(50);
		Engine.SendMessageTo(box.gameObject, "OnTriggerEnter", player.collider);
		Assert.False(box.GetComponent<Collider>().enabled);
		Engine.Step(55);
		Assert.True(box.GetComponent<Collider>().enabled);

		// Under the pureSkill package a box added to the level is gone within two frames;
		// Assert.False works because a destroyed Unity object compares as false.
		GameManager.instance.powerupPackage = PowerupPackageTypes.pureSkill;
		PowerupBox late = Box(Vector3.up * 5);
		Engine.Step(2);
		Assert.False(late);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void InATwoPlayerRunABoxRollsAPowerupFromTheBootsTables()
	{
		// Game mode 1 with two players; distinct textures let Shown tell the rolled powerup apart
		// from index 0.
		PowerupsController pc = Level(1, p => p.powerupTextures = Enumerable.Range(0, 10).Select(_ => (Texture)new Texture2D(1, 1)).ToArray());
		MovementController player = SpawnedPlayer(0, Vector3.zero);
		SpawnedPlayer(1, Vector3.left * 4);
		// No specific powerup is set, so touching the box makes the controller roll one from the
		// boot's tables.
		PowerupBox box = Box(Vector3.zero, b => b.onContact = true);
		Engine.Step(2);
		Engine.SendMessageTo(box.gameObject, "OnTriggerEnter", player.collider);
		Engine.Step(2);
		Assert.NotEqual(PowerupTypes.nothing, Shown(pc, player));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LookPowerupsTakeHoldAndWearOffKeepingEachPlayersSuperPunch()
	{
		// A 20-second super punch outlasts every later step, and a 2-second greyscale is ended
		// early by lightning.
		PowerupsController pc = Level(3, p => { p.superPunchSeconds = 20; p.grayscaleSeconds = 2; });
		MovementController user = SpawnedPlayer(2, Vector3.zero), other = SpawnedPlayer(5, Vector3.right * 6);
		AnimationSetter look = other.sprite.GetComponent<AnimationSetter>();
		Engine.Step(2);
		// Player 5's colour is saved before mimicry so the fact can check it comes back once the
		// effects wear off.
		Color ownColour = other.playerColor;
		pc.GetAPowerup(5, PowerupTypes.superPunch);
		pc.GetAPowerup(2, PowerupTypes.grayScale);
		Engine.Step(80);
		Assert.True(pc.extraPunch[5] && look.hasSuperPunch);
		Assert.NotNull(other.GetComponentInChildren<TextureFastSwitch>());
		Assert.True(Camera.main.GetComponent<QuickGreyscale>().enabled);

		pc.GetAPowerup(2, PowerupTypes.mimicry);
		Engine.Step(80);
		// Mimicry from player 2 makes player 5 take player 2's colour while player 5's super punch
		// is kept.
		Assert.Equal(user.playerColor, other.playerColor);
		Assert.True(look.hasSuperPunch);

		pc.GetAPowerup(2, PowerupTypes.lightning);
		Engine.Step(60);
		// Lightning hides the other player's sprite and turns greyscale off; after 300 more frames
		// the sprite is back and the super punch still holds.
		Assert.False(other.sprite.enabled);
		Assert.False(Camera.main.GetComponent<QuickGreyscale>().enabled);
		Engine.Step(300);
		Assert.True(other.sprite.enabled && look.hasSuperPunch);
		Engine.Step(60);
		Assert.Equal(ownColour, other.playerColor);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// A fixed 100 by 100 back plane on the BackPlane layer at z = 10, showing the given colour
	/// number, with camera following, moving back and default animation all off.
	/// </summary>
	static BackPlane Back(int colour)
	{
		return Make("Back", go => {
			go.layer = LayerMask.NameToLayer("BackPlane");
			go.transform.position = new Vector3(0, 0, 10);
			go.GetComponent<BoxCollider>().size = new Vector3(100, 100, 1);
			BackPlane back = go.GetComponent<BackPlane>();
			back.backNumber = colour;
			back.followsCamera = back.moveBack = back.useDefaultAnimation = false;
		}, typeof(MeshRenderer), typeof(BoxCollider), typeof(BackPlane)).GetComponent<BackPlane>();
	}

	/// <summary>
	/// A platform coloured with one specific number; it is meant to lose its collider when the back
	/// plane shows that same number.
	/// </summary>
	static Platform ColourPlatform(string name, Vector3 position, int colour)
	{
		return Make(name, go => {
			go.transform.position = position;
			Platform platform = go.GetComponent<Platform>();
			platform.isColored = true;
			platform.specificColor = colour;
		}, typeof(SpriteRenderer), typeof(BoxCollider), typeof(Platform)).GetComponent<Platform>();
	}

	[Fact]
	public void PlatformTurnsOffOverItsOwnColourAndLetsPlayersJumpUpThrough()
	{
		Level(3);
		// Platform keeps player data in static state, which is cleared first so players set by
		// earlier facts don't affect this one.
		Platform.ClearPlayerData();
		BackPlane back = Back(1);
		Platform platform = ColourPlatform("Platform", Vector3.zero, 1);
		Collider solid = platform.GetComponent<Collider>();
		Collider player = Make("Player", null, typeof(BoxCollider)).GetComponent<Collider>();
		Engine.Step(4);
		Assert.Equal(Palette[1], back.GetComponent<Renderer>().material.color);
		Assert.Equal(Palette[1], platform.GetComponent<SpriteRenderer>().color);
		// Platform colour 1 over back colour 1: the platform merges with the back, so its collider
		// is off.
		Assert.False(solid.enabled);

		back.SetColor(2);
		Engine.Step(2);
		Assert.True(solid.enabled);
		// Player 0 is 1.5 below the platform and moving up, so collision with the platform is
		// ignored and the player can jump through; once 1.5 above, collision counts again.
		Platform.SetPlayerData(0, Vector3.down * 1.5f, 1, player, Vector3.up);
		Engine.Step(2);
		Assert.True(Physics.GetIgnoreCollision(player, solid));
		Platform.SetPlayerData(0, Vector3.up * 1.5f, 1, player, Vector3.up);
		Engine.Step(2);
		Assert.False(Physics.GetIgnoreCollision(player, solid));

		// A platform made without colour settings; after ChangeColored(false), a back plane
		// showing its number still turns its collider off.
		Platform plain = Make("Plain", go => go.transform.position = new Vector3(10, 0, 0), typeof(SpriteRenderer), typeof(BoxCollider), typeof(Platform)).GetComponent<Platform>();
		Engine.Step(2);
		plain.ChangeColored(false);
		back.SetColor(plain.GetNumber());
		Engine.Step(2);
		Assert.False(plain.GetComponent<Collider>().enabled);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PortalSendsWhoIsInItToTheExitWhenTheBackplaneColourDiffers()
	{
		Level(3);
		BackPlane back = Back(1);
		GameObject exit = Make("Exit", go => go.transform.position = new Vector3(20, 5, 0), typeof(SpriteRenderer));
		Portal portal = Make("Portal", go => go.GetComponent<Portal>().exit = exit, typeof(SpriteRenderer), typeof(BoxCollider), typeof(Platform), typeof(Portal)).GetComponent<Portal>();
		portal.GetComponent<Platform>().isColored = true;
		portal.GetComponent<Platform>().specificColor = 1;
		GameObject enemy = Make("Enemy", go => go.tag = "Enemy", typeof(BoxCollider));
		Engine.Step(4);
		// With the back at 1, the same as the portal's colour, the enemy that enters is not moved.
		Engine.SendMessageTo(portal.gameObject, "OnTriggerEnter", enemy.GetComponent<Collider>());
		Engine.Step(2);
		Assert.Equal(Vector3.zero, enemy.transform.position);

		// Once the back shows 3 the portal's colour differs, and within one frame the enemy inside
		// is moved to the exit's position.
		back.SetColor(3);
		Engine.Step(1);
		Assert.Equal(exit.transform.position, enemy.transform.position);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PaletteSetsTheColoursThatPlatformsAndTintsUse()
	{
		PowerupsController pc = Level(3);
		GameManager gm = GameManager.instance;
		Engine.Step(1);
		Assert.True(gm.IsPaletteReady());
		gm.SetPalette(ColourPalette.space);
		// getColor with no palette argument reads the current palette, which SetPalette just made
		// space (entry 4); naming nightmare reads entry 3.
		Assert.Equal(gm.colourPalettes[4].colours[2], gm.getColor(2));
		Assert.Equal(gm.colourPalettes[3].colours[2], gm.getColor(2, ColourPalette.nightmare));
		int last = gm.getRandBackColor();
		// Over 21 draws, getRandBackColor never gives the same number twice in a row, and
		// getRandColor stays within 0 to 3.
		for (int i = 0; i < 20; i++)
		{
			int next = gm.getRandBackColor();
			Assert.NotEqual(last, next);
			Assert.InRange(gm.getRandColor(), 0, 3);
			last = next;
		}

		GameObject splash = Prefab("Splash", typeof(BackPlane));
		splash.GetComponent<BackPlane>().followsCamera = false;
		GameObject ball = Make("Ball", go => go.GetComponent<PinbowBall>().splashObject = splash, typeof(SphereCollider), typeof(TrailRenderer), typeof(PinbowBall));
		// The switch alternates red and blue every 0.1 seconds; MatchColor copies whatever colour
		// the switch currently has.
		SpriteRenderer switching = Make("Switch", go => { go.GetComponent<SwitchColour>().seconds = 0.1f; go.GetComponent<SwitchColour>().colours = new[] { Color.red, Color.blue }; },
			typeof(SpriteRenderer), typeof(SwitchColour)).GetComponent<SpriteRenderer>();
		SpriteRenderer matching = Make("Match", go => go.GetComponent<MatchColor>().target = switching, typeof(SpriteRenderer), typeof(MatchColor)).GetComponent<SpriteRenderer>();
		Engine.Step(1);
		Assert.Equal(Color.red, matching.color);
		Engine.Step(6);
		Assert.Equal(Color.blue, matching.color);
		Color ballColour = ball.GetComponent<TrailRenderer>().material.color;
		// Alpha4 moves the ball to the next colour set entry, wrapping around: a ball at index 3
		// goes to (3 + 1) % 4 = 0.
		Engine.Press(KeyCode.Alpha4);
		Engine.Step(1);
		int colour = System.Array.IndexOf(gm.colorSet, ball.GetComponent<TrailRenderer>().material.color);
		Assert.Equal((System.Array.IndexOf(gm.colorSet, ballColour) + 1) % 4, colour);
		// Alpha5 destroys the ball, and the back plane found afterwards carries the ball's last
		// colour number, which comes from the splash template.
		Engine.Press(KeyCode.Alpha5);
		Engine.Step(2);
		Assert.False(ball);
		Assert.Equal(colour, Object.FindObjectOfType<BackPlane>().backNumber);
		Assert.Empty(Engine.Exceptions);
	}

	// The powerup whose texture the newest icon over this player shows.
	static PowerupTypes Shown(PowerupsController pc, MovementController player)
	{
		// The cast relies on powerupTextures being ordered by PowerupTypes value; a texture that
		// is not in the array gives -1.
		return (PowerupTypes)System.Array.IndexOf(pc.powerupTextures, player.GetComponentsInChildren<TextureFastSwitch>().Last().textures[0]);
	}

	/// <summary>
	/// Twenty copies of one type, so any roll from the table gives that type.
	/// </summary>
	static PowerupTypes[] Table(PowerupTypes type) => Enumerable.Repeat(type, 20).ToArray();

	[Fact]
	public void RollFollowsTheRequestSpecificPackageAndRankInRun()
	{
		// gm is captured inside setup, which runs after Level has booted and so after
		// GameManager.instance exists.
		GameManager gm = null;
		PowerupsController pc = Level(1, p => {
			gm = GameManager.instance;
			gm.powerupPackage = PowerupPackageTypes.pureSkill;
			gm.frontPowerups = Table(PowerupTypes.speedBoost);
			gm.midPowerups = Table(PowerupTypes.mimicry);
			gm.backPowerups = Table(PowerupTypes.grayScale);
			p.powerupPackages = new[] { new PowerupPackage { type = PowerupPackageTypes.pureSkill, powerups = Table(PowerupTypes.superPunch) } };
			p.powerupTextures = Enumerable.Range(0, 10).Select(_ => (Texture)new Texture2D(1, 1)).ToArray();
			p.GetComponent<LevelManager>().enabled = true;
		});
		// Behind the camera in a run to the right: player 0 is nearest the scroll line, player 4 last.
		MovementController[] players = Enumerable.Range(0, 5).Select(i => SpawnedPlayer(i, Vector3.left * (2 + 2 * i))).ToArray();
		Engine.Step(2);
		// Passing nothing makes the controller roll; with the pureSkill package the roll comes
		// from the package table, which is all superPunch.
		pc.GetAPowerup(1, PowerupTypes.nothing);
		Engine.Step(2);
		Assert.Equal(PowerupTypes.superPunch, Shown(pc, players[1]));

		gm.powerupPackage = PowerupPackageTypes.allPowerups;
		pc.GetAPowerup(0, PowerupTypes.nothing);
		pc.GetAPowerup(2, PowerupTypes.nothing);
		pc.GetAPowerup(4, PowerupTypes.nothing);
		// specificPowerup forces shakeControls on a roll (player 3), but an explicit request
		// (player 1's speedBoost) still wins over it.
		pc.specificPowerup = true;
		pc.whichSpecificPowerup = PowerupTypes.shakeControls;
		pc.GetAPowerup(3, PowerupTypes.nothing);
		pc.GetAPowerup(1, PowerupTypes.speedBoost);
		Engine.Step(2);
		// Under allPowerups, rank in the run picks the table: the front player gets speedBoost, a
		// middle player mimicry and the last player grayScale.
		Assert.Equal(PowerupTypes.speedBoost, Shown(pc, players[0]));
		Assert.Equal(PowerupTypes.mimicry, Shown(pc, players[2]));
		Assert.Equal(PowerupTypes.grayScale, Shown(pc, players[4]));
		Assert.Equal(PowerupTypes.shakeControls, Shown(pc, players[3]));
		Assert.Equal(PowerupTypes.speedBoost, Shown(pc, players[1]));

		// With four players left, the last one rolls from the back table.
		Object.Destroy(players[4].gameObject);
		// After player 4 is destroyed, player 3 is the last of four and rolls from the back table.
		pc.specificPowerup = false;
		Engine.Step(2);
		pc.GetAPowerup(3, PowerupTypes.nothing);
		Engine.Step(2);
		Assert.Equal(PowerupTypes.grayScale, Shown(pc, players[3]));
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// Holds right for five frames, reads the x velocity, then releases and waits ten frames to
	/// settle; the sign shows whether controls are reversed.
	/// </summary>
	static float Walk(MovementController player)
	{
		Engine.Hold(KeyCode.RightArrow);
		Engine.Step(5);
		Engine.Hold(KeyCode.RightArrow, false);
		float x = player.GetComponent<Rigidbody>().velocity.x;
		Engine.Step(10);
		return x;
	}

	[Fact]
	public void TimeSwapAndControlPowerupsTakeHoldAndWearOff()
	{
		// Short durations let every effect end within a few hundred frames of the fact.
		PowerupsController pc = Level(3, p => { p.timeFreezeSeconds = 2; p.placeSwapSeconds = 0.004f; p.shakeControllsSeconds = 1; p.cameraInverseSeconds = 1; });
		MovementController user = SpawnedPlayer(0, Vector3.zero), other = SpawnedPlayer(1, Vector3.right * 6);
		user.runningParticles = user.landingParticles = Prefab("Dust");
		Engine.Step(2);
		pc.GetAPowerup(0, PowerupTypes.timeSlow);
		Engine.Step(170);
		// Time slow holds the time scale at about 0.33 and then returns it to 1.
		Assert.Equal(0.33f, Time.timeScale, 2);
		Engine.Step(240);
		Assert.Equal(1f, Time.timeScale);

		// The place swap runs between players 0 and 1 and slows time to 0.01 while they switch;
		// afterwards they have traded x positions 0 and 6.
		pc.GetAPowerup(0, PowerupTypes.placeSwap, 0, false, 1);
		Engine.Step(63);
		Assert.True(pc.IsSwitching(0) && pc.IsSwitching(1));
		Assert.Equal(0.01f, Time.timeScale);
		Engine.Step(40);
		Assert.Equal(6f, user.transform.position.x, 2);
		Assert.Equal(0f, other.transform.position.x, 2);
		Assert.False(pc.IsSwitching(0));
		Assert.Equal(1f, Time.timeScale);

		Assert.True(Walk(user) > 0);
		pc.GetAPowerup(0, PowerupTypes.shakeControls);
		Engine.Step(62);
		// Shake controls reverse walking until the effect ends, after which walking right moves
		// right again.
		Assert.True(Walk(user) < 0);
		Engine.Step(60);
		Assert.True(Walk(user) > 0);

		pc.GetAPowerup(0, PowerupTypes.cameraInverse);
		Engine.Step(170);
		// Camera inverse negates the orthographic size (13 becomes -13) and reverses walking,
		// while leaving the time scale at 1.
		Assert.True(pc.Inversed());
		Assert.Equal(-13f, Camera.main.orthographicSize);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Walk(user) < 0);
		Engine.Step(130);
		Assert.False(pc.Inversed());
		Assert.Equal(13f, Camera.main.orthographicSize);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Walk(user) > 0);
		Assert.Empty(Engine.Exceptions);
	}
}
