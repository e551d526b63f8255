/*
 * Exercises player movement, attacks, damage, death, costumes and moving platforms in a local
 * scene, by stepping Engine and holding or tapping keys that drive player 0. Most tests build the
 * scene with Scene, spawn players with Player and wait about 30 steps past the control delay, then
 * read the MovementController's velocity and state along with GameManager's per-player stats.
 * Velocity and Tap are small helpers shared by the tests. Each test ends by asserting that no
 * exception reached Engine.
 */
using System;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
	/// <summary>
	/// The rigidbody velocity carries the walk, jump and knockback values the tests compare.
	/// </summary>
	static Vector3 Velocity(MovementController mc) => mc.GetComponent<Rigidbody>().velocity;

	/// <summary>
	/// Presses key, then steps frames times; the attack tests pass 3 because punches fire on
	/// release.
	/// </summary>
	static void Tap(KeyCode key, int frames = 1)
	{
		Engine.Press(key);
		Engine.Step(frames);
	}

	[Fact]
	public void HeldKeysWalkCappedFlipFacingJumpDoubleJumpAndReleaseDamps()
	{
		Scene();
		MovementController mc = Player(0, new Vector3(0, 1, 0));
		Engine.Step(30);   // past the control delay
		Assert.True(mc.GetGrounded());

		Engine.Hold(KeyCode.RightArrow);
		Engine.Step(5);
		// The walk caps at 6 to either side, and five held steps reach it.
		Assert.Equal(6f, Velocity(mc).x, 3);
		Assert.True(mc.IsLookingRight());
		Engine.Hold(KeyCode.RightArrow, false);
		Engine.Hold(KeyCode.LeftArrow);
		Engine.Step(8);
		Assert.Equal(-6f, Velocity(mc).x, 3);
		// Turning left flips the sprite's x scale negative.
		Assert.True(mc.sprite.transform.localScale.x < 0);
		Engine.Hold(KeyCode.LeftArrow, false);
		Engine.Step(2);
		Assert.True(Velocity(mc).magnitude < 2);   // no input on the ground: the slide stops

		Engine.Hold(KeyCode.Z);
		Engine.Step();
		// The jump sets y velocity to 10; holding Z keeps it there, release damps it, a second tap
		// sets 11 and a third press does nothing.
		Assert.Equal(10f, Velocity(mc).y, 3);
		Engine.Step(3);
		Assert.Equal(10f, Velocity(mc).y, 3);   // held: no damping
		Engine.Hold(KeyCode.Z, false);
		Engine.Step(3);
		Assert.True(Velocity(mc).y < 10f);
		Tap(KeyCode.Z);
		Assert.Equal(11f, Velocity(mc).y, 3);   // double jump
		Engine.Step(3);
		Tap(KeyCode.Z);
		Assert.True(Velocity(mc).y < 11f);   // no third jump
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LevelChallengesForceTheRunMirrorItAndLimitJumpsInTheForgivenessWindow()
	{
		Scene();
		// Limit of one jump, runDir 3 and shakenFrequency (1, 100) set up the level's challenges.
		Make("JumpLimit", go => go.GetComponent<JumpLimit>().jumpLimit = 1, typeof(JumpLimit));
		Make("InfiniteRunner", go => go.GetComponent<InfiniteRunner>().runDir = 3, typeof(InfiniteRunner));
		Make("ForceShaken", go => go.GetComponent<ForceShaken>().shakenFrequency = new Vector2(1, 100), typeof(ForceShaken));
		MovementController mc = Player(0, new Vector3(0, 1, 0));
		Engine.Step(35);
		Assert.Equal(6f, Velocity(mc).x, 3);   // runs right with no key held

		mc.transform.position += Vector3.up * 3;   // off the ground: the forgiveness window opens
		// Two steps in the air is still inside the window, so the jump gives the full 10.
		Engine.Step(2);
		Tap(KeyCode.Z);
		Assert.Equal(10f, Velocity(mc).y, 3);
		Engine.Step(4);
		Tap(KeyCode.Z);
		Assert.True(Velocity(mc).y < 10f);   // the one allowed jump is spent

		Engine.Step(20);   // shaken after 1 s: the run is mirrored
		Assert.Equal(-6f, Velocity(mc).x, 3);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void GroundingFollowsTheSlopeAndAnUnrenewedUpTurnsBack()
	{
		Scene();
		Camera.main.transform.position = new Vector3(40, 0, -10);
		GameObject hill = new GameObject("Slope");
		hill.layer = LayerMask.NameToLayer("Platform");
		hill.transform.position = new Vector3(43, -10, 0);
		// At x 40 the surface point is 3 left of the centre on radius 10, so the normal is about
		// (-0.3, 0.95), a lean of asin(0.3) ≈ 17.5 degrees; at one decimal -0.28 and -0.3 agree,
		// and 17.5 rounds to 17.
		hill.AddComponent<SphereCollider>().radius = 10;
		MovementController onHill = Player(0, new Vector3(40, 0.6f, 0));
		Engine.Step(3);

		Assert.True(onHill.GetGrounded());
		Assert.Equal(-0.28f, onHill.getGroundNorm().x, 1);   // the hill's surface leans 17 degrees
		Assert.Equal(17f, onHill.transform.eulerAngles.z, 0);

		onHill.SetUp(Vector3.left);   // as a force zone does each step
		Assert.NotEqual(Vector3.up, onHill.GetUpDir());
		Engine.Step(15);   // not renewed: eases back to up
		Assert.Equal(Vector3.up, onHill.GetUpDir());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AttackKeysStartEachAttackWhichRunsWindupActiveAndCooldown()
	{
		Scene();
		MovementController mc = Player(0, new Vector3(0, 1, 0));
		Engine.Step(30);
		Tap(KeyCode.X, 3);   // fires on release
		// GetCurrPunch is -1 with no attack; here a ground punch is 0, Up gives 3, in the air 1,
		// Down in the air 2, and a held charge 4.
		Assert.Equal(0, mc.GetCurrPunch());
		// The punch is counted as soon as it starts.
		Assert.Equal(1, GameManager.instance.playerStats[0].numPunch);
		Engine.Step(5);
		Assert.Equal(-1, mc.GetCurrPunch());   // active 0.1 s
		Assert.True(mc.GetAttackTimer() > 0);
		Tap(KeyCode.X, 3);
		Assert.Equal(-1, mc.GetCurrPunch());   // cooling down
		Engine.Step(10);

		Engine.Hold(KeyCode.DownArrow);
		Tap(KeyCode.X, 3);
		Assert.Equal(-1, mc.GetCurrPunch());   // no ground pound on the ground
		Engine.Hold(KeyCode.DownArrow, false);
		// Up on the ground starts attack 3, which freezes the player through its windup.
		Engine.Hold(KeyCode.UpArrow);
		Tap(KeyCode.X, 3);
		Engine.Hold(KeyCode.UpArrow, false);
		Assert.Equal(3, mc.GetCurrPunch());
		Assert.True(mc.GetFrozen());   // windup
		Engine.Step(5);
		Assert.False(mc.GetFrozen());
		Engine.Step(25);

		mc.transform.position += Vector3.up * 5;
		Tap(KeyCode.X, 3);
		Assert.Equal(1, mc.GetCurrPunch());   // in the air
		Engine.Step(20);
		Engine.Hold(KeyCode.DownArrow);
		Tap(KeyCode.X, 3);
		Engine.Hold(KeyCode.DownArrow, false);
		Assert.Equal(2, mc.GetCurrPunch());
		// Put back on the ground so the downward attack lands.
		mc.transform.position = new Vector3(0, 1, 0);
		Engine.Step(30);
		Assert.Equal(-1, mc.GetCurrPunch());   // landed, hit and over

		// Read here, so the charge must add exactly one.
		int punches = GameManager.instance.playerStats[0].numPunch;
		Engine.Hold(KeyCode.X);
		Engine.Step(30);
		Engine.Hold(KeyCode.X, false);
		Engine.Step(2);
		Assert.Equal(4, mc.GetCurrPunch());   // held past holdTime: the charge
		Assert.Equal(punches + 1, GameManager.instance.playerStats[0].numPunch);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PunchTouchingAPlayerKnocksBackStunsBlinksAndTakesHealthToDeath()
	{
		Scene();
		MovementController attacker = Player(0, new Vector3(0, 1, 0));
		// Health 2, so two hits kill the victim.
		MovementController victim = Player(1, new Vector3(1.5f, 1, 0), mc => mc.health = 2);
		Engine.Step(30);
		// Marked alive, so the death can be seen clearing it.
		GameManager.instance.playersAlive[1] = true;
		Tap(KeyCode.X, 3);
		// The punch hitbox is a child of the attacker named Punch(Clone); OnTriggerStay is sent to
		// it directly with the victim's collider.
		GameObject punch = attacker.transform.Find("Punch(Clone)").gameObject;
		Engine.SendMessageTo(punch, "OnTriggerStay", victim.collider);

		Assert.True(victim.getStunned());
		Assert.True(victim.IsInvuln());
		Assert.Equal(1, victim.health);
		Assert.True(Velocity(victim).x > 0);   // pushed the way the attacker faces
		Assert.Equal(1, GameManager.instance.playerStats[0].numPunchLanded);
		Engine.SendMessageTo(punch, "OnTriggerStay", victim.collider);
		Assert.Equal(1, victim.health);   // invulnerable
		Engine.Step(55);   // blinks once the stun is over
		float[] z = new float[3];
		// z is sampled over three consecutive steps; blinking puts the sprite at z -100 in at
		// least one of them.
		for (int i = 0; i < 3; i++, Engine.Step())
		{
			z[i] = victim.sprite.transform.localPosition.z;
		}
		Assert.Contains(-100f, z);

		// 75 more steps end the invulnerability, so the next hit counts.
		Engine.Step(75);
		Assert.False(victim.IsInvuln());
		Engine.Hold(KeyCode.UpArrow);   // player 1 holds nothing; player 0 uppercuts
		Tap(KeyCode.X, 3);
		Engine.Hold(KeyCode.UpArrow, false);
		Engine.Step(5);
		Engine.SendMessageTo(attacker.transform.Find("Punch(Clone)").gameObject, "OnTriggerStay", victim.collider);
		Engine.Step();
		Assert.True(victim == null);   // health 0: killed
		Assert.False(GameManager.instance.playersAlive[1]);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void APunchOnATauntingPlayerCountsOnceInTheMatchAndOnSteam()
	{
		Scene();
		MovementController attacker = Player(0, new Vector3(0, 1, 0));
		MovementController victim = Player(1, new Vector3(1.5f, 1, 0));
		Engine.Step(30);
		// The victim is still taunting when the punch lands, and the hit is counted both in the
		// match stats and in StatTracker.
		victim.Taunt();
		Tap(KeyCode.X, 3);
		Assert.True(victim.GetTaunting());
		Engine.SendMessageTo(attacker.transform.Find("Punch(Clone)").gameObject, "OnTriggerStay", victim.collider);
		Assert.Equal(1, GameManager.instance.playerStats[0].numPunchLandedTaunt);
		Assert.Equal(1, StatTracker.GetStat("numPunchLandedTaunt"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void OffScreenMarkerFollowsAndDeathClearsRecordsAndTellsHillAndPlatform()
	{
		Scene();
		// The hill respawns the player at this point, x -3.
		Make("Spawn", go => { go.tag = "Spawnpoint"; go.transform.position = new Vector3(-3, 1, 0); });
		Make("Hill", go => {
			KingOfTheHill hill = go.GetComponent<KingOfTheHill>();
			hill.secondsToRespawn = 0.5f;
			hill.counter = Child(go, "Counter", typeof(TextMesh), typeof(MeshRenderer));
			hill.aura1 = hill.aura2 = Child(go, "Aura", typeof(SpriteRenderer), typeof(ColoredObject)).GetComponent<ColoredObject>();
			hill.respawnAnimation = Prefab("Poof", null, typeof(SpriteRenderer));
		}, typeof(KingOfTheHill));
		// PlayerSpawner respawns from this player 1 object, which is why a Player1(Clone) appears
		// later.
		GameManager.instance.GetComponent<PlayerSpawner>().playerObject = Player(1, Vector3.zero, mc => Engine.Register(null, mc.gameObject)).gameObject;
		MovementController victim = Player(1, new Vector3(3, 1, 0));
		Engine.Step(30);
		GameManager.instance.playersAlive[1] = true;
		Assert.NotNull(Platform.playerData[1]);   // the level manager keeps it
		GameObject.Find("_LevelManager").GetComponent<LevelManager>().enabled = false;   // the camera stays put
		Camera.main.transform.position = new Vector3(0, 0, -10);

		victim.transform.position = new Vector3(24, 1, 0);   // off screen, not yet dead
		Engine.Step(2);
		// The off-screen arrow exists once the player is out of view.
		GameObject marker = GameObject.Find("OOSArrow(Clone)");
		Assert.Equal(20.5f, marker.transform.position.x, 3);   // held at the box edge
		victim.transform.position = new Vector3(24, 4, 0);
		Engine.Step();
		Assert.Equal(5f, marker.transform.position.y, 0);   // one above the player

		victim.Kill(victim.transform.position, 270);   // as a hazard does
		Engine.Step(2);
		Assert.True(victim == null);
		// Death destroys the player and its arrow, records numDeath in the match stats and
		// StatTracker, and clears Platform.playerData[1]; == null is true for destroyed Unity
		// objects.
		Assert.True(marker == null);
		Assert.False(GameManager.instance.playersAlive[1]);
		Assert.Equal(1, GameManager.instance.playerStats[1].numDeath);
		Assert.Equal(1, StatTracker.GetStat("numDeath"));
		Assert.Null(Platform.playerData[1]);
		Engine.Step(30);   // the hill respawns the player at the spawn point
		Assert.True(GameManager.instance.playersAlive[1]);
		Assert.Equal(-3f, GameObject.Find("Player1(Clone)").transform.position.x, 1);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SuperPunchKnocksOutAsAGhostAndTauntOnlyOnTheGround()
	{
		Scene();
		MovementController attacker = Player(0, new Vector3(0, 1, 0));
		MovementController victim = Player(1, new Vector3(1.5f, 1, 0));
		Engine.Step(30);
		GameManager.instance.playersAlive[1] = true;
		// extraPunch[0] makes player 0's next punch a super punch.
		GameObject.Find("_LevelManager").GetComponent<PowerupsController>().extraPunch[0] = true;
		Tap(KeyCode.X, 3);
		Engine.SendMessageTo(attacker.transform.Find("Punch(Clone)").gameObject, "OnTriggerStay", victim.collider);

		Transform ghost = GameObject.Find("Ghost(Clone)").transform.Find("GhostHue");
		// A knocked-out victim stays alive for 0.2 s as a flying ghost before it is killed.
		Assert.False(victim.sprite.enabled);   // only the ghost shows
		Assert.True(ghost.GetComponent<MeshRenderer>().enabled);
		Assert.True(GameManager.instance.playersAlive[1]);
		Engine.Step(6);
		Assert.True(ghost.position.x > 1.6f && ghost.position.y > 1.1f);   // flies away from the attacker
		Engine.Step(10);   // killed after 0.2 s
		Assert.True(victim == null);
		Assert.False(GameManager.instance.playersAlive[1]);
		Assert.Equal(1, GameManager.instance.playerStats[0].numSuperPunch);
		Assert.Equal(1, GameManager.instance.playerStats[1].numSuperPunchHit);

		Engine.Step(20);
		// Lifted 4 so the taunt is tried in the air and refused.
		attacker.transform.position += Vector3.up * 4;
		Engine.Step();
		Tap(KeyCode.C);
		Assert.False(attacker.GetTaunting());   // not in the air
		// 80 steps to land before the taunt is tried on the ground.
		Engine.Step(80);
		Tap(KeyCode.C);
		Assert.True(attacker.GetTaunting());
		Assert.Equal(1, GameManager.instance.playerStats[0].numTaunt);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// Reads the Spine skeleton's colour channels as a Color, to compare with Palette entries.
	/// </summary>
	static Color Tint(MeshRenderer skeleton)
	{
		Spine.Skeleton s = skeleton.GetComponent<SkeletonAnimation>().skeleton;
		return new Color(s.R, s.G, s.B, s.A);
	}

	[Fact]
	public void PlayerWearsItsCostumeAndColourAndAppearanceAndColouredObjectsFollow()
	{
		Scene();
		CostumesManager costumes = GameManager.instance.GetComponent<CostumesManager>();
		Engine.Step();
		// Set before spawning, so player 1 comes up as ValSprite with costume 1 and colour 3 of
		// palette 1.
		costumes.SetColor(1, 3);
		costumes.SetAppearance(1, "DEFAULT", true);
		MovementController mc = Player(1, new Vector3(0, 1, 0));
		Engine.Step();
		Assert.Equal("ValSprite", mc.sprite.name);
		Assert.Same(costumes.costumes[1], mc.sprite.GetComponent<AnimationSetter>().costume);
		Assert.Equal(Palette(1)[3], Tint(mc.sprite));
		GameObject aura = Make("Aura", go => go.GetComponent<ColoredObject>().lookAt = mc.gameObject, typeof(SpriteRenderer), typeof(ColoredObject));
		Engine.Step(2);
		Assert.Equal(Palette(1)[3], aura.GetComponent<SpriteRenderer>().color);
		// With -1, player 2 takes palette 0's entry 2.
		costumes.SetColor(2, -1);
		MovementController slotColoured = Player(2, new Vector3(4, 1, 0));
		Engine.Step();
		Assert.Equal(Palette(0)[2], Tint(slotColoured.sprite));

		SetPlayerAppearance appearance = mc.gameObject.AddComponent<SetPlayerAppearance>();
		// colorNum 5: after 0.1 s the player switches to HueSprite with costume 0, hides ValSprite
		// and recolours the aura, then sets colour 5 and removes the component.
		appearance.colorNum = 5;
		Engine.Step(10);   // the costume after 0.1 s
		Assert.Equal("HueSprite", mc.sprite.name);
		Assert.False(mc.transform.Find("ValSprite").GetComponent<MeshRenderer>().enabled);
		Assert.Same(costumes.costumes[0], mc.sprite.GetComponent<AnimationSetter>().costume);
		Assert.Equal(Palette(0)[3], aura.GetComponent<SpriteRenderer>().color);
		Engine.Step(2);   // then the chosen colour
		Assert.Equal(Palette(0)[5], Tint(mc.sprite));
		Assert.True(appearance == null);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void StandingOnAMovingPlatformCarriesThePlayer()
	{
		Scene();
		GameObject floor = null;
		GameObject lift = Make("Lift", go => {
			// One linear movement of (2, 0, 0), with the floor built as a child of the lift.
			go.GetComponent<TimeMove>().movements = new[] { new TimeMovement { linearMovement = new LinearMovement { direction = new Vector3(2, 0, 0) }, circularMovement = new CircularMovement() } };
			floor = Floor(new Vector3(0, 4.5f, 0), new Vector3(6, 1, 1), go.transform);
		}, typeof(TimeMove));
		MovementController mc = Player(0, new Vector3(0, 6, 0));
		Engine.Step(30);
		// Landing parents the player to the lift, so the player moves with it: both advance 1 in
		// 25 steps.
		Assert.Equal(lift.transform, mc.transform.parent);
		Vector3 floorStart = floor.transform.position, playerStart = mc.transform.position;
		Engine.Step(25);
		Assert.Equal(1f, floor.transform.position.x - floorStart.x, 2);
		Assert.Equal(1f, mc.transform.position.x - playerStart.x, 2);
		Assert.Empty(Engine.Exceptions);
	}
}
