/*
 * Checks level pieces one at a time, among them bosses, movers, triggers, lasers, hazards and
 * enemies. Each piece is built on a bare object with Make, frames are stepped, and its transform,
 * components and clones are checked. Setting LevelTransition.instance to an inactive transition
 * holds time-driven pieces still, and clearing it lets them run. Frames are 0.02 s apart, as the
 * camera trigger's 0.3 s over 15 frames shows, and the frame counts below are converted to the
 * seconds the pieces are set with. Clones are found by Unity's "(Clone)" suffix, and most tests
 * end by checking that no frame threw.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelObjectTests : GameTest
{
	/// <summary>
	/// Registers an empty named object with the engine so pieces can clone it; calls that pass
	/// component types go to a different Prefab overload.
	/// </summary>
	static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		Engine.Register(null, go);
		return go;
	}

	/// <summary>
	/// Every attack in the set clones its prefab with a 10 s delay, which the short runs here never
	/// reach, so only the first attack of a set fires after initialDelay.
	/// </summary>
	static Boss.AttackSet Set(float initialDelay, params GameObject[] prefabs) =>
		new Boss.AttackSet { initialDelay = initialDelay, set = prefabs.Select(p => new Boss.Attack { prefab = p, delay = 10f }).ToArray() };

	/// <summary>
	/// Compares by distance within 0.001, since computed positions rarely match exactly, and prints
	/// both vectors on failure.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"expected {expected}, got {actual}");

	/// <summary>
	/// Searches the object and all its descendants for a clone of the named prefab.
	/// </summary>
	static bool HasChild(GameObject go, string name) => go.GetComponentsInChildren<Transform>().Any(t => t.name == name + "(Clone)");

	[Fact]
	public void BossFiresSetsTauntsFreezesPlayersBetweenPhasesAndDies()
	{
		// PlayerInput is disabled so the player does nothing on its own; the test only reads its
		// disableControl flag.
		GameObject player = Make("Player", go => { go.tag = "Player"; go.GetComponent<PlayerInput>().enabled = false; }, typeof(PlayerInput));
		// The connected boss starts on its second attack (its only set has two) and plays its set's animation on a step.
		GameObject other = Make("Other", go =>
		{
			Boss b = go.GetComponent<Boss>();
			b.attacks = new[] { Set(0.1f, Prefab("ShotC"), Prefab("ShotD")) };
			b.attacks[0].playAnimationAutomatically = true;
			b.currAtk = 1;
			b.tauntAnim = "";
		}, typeof(Boss));
		GameObject bossGo = Make("Boss", go =>
		{
			Boss b = go.GetComponent<Boss>();
			b.animation = go.GetComponent<SkeletonAnimation>();
			b.attacks = new[] { Set(0.1f, Prefab("ShotA")), Set(0.1f, Prefab("ShotB")) };
			// Set 1 has a player delay of 0.2 s and, with freezePlayerOnNext, freezes the player
			// on the phase change until its attacks begin, within the 12 frames after the hit.
			b.attacks[1].playerDelay = 0.2f;
			b.attacks[1].playAnimationAutomatically = true;
			b.tauntTime = 0.05f;
			b.freezePlayerOnNext = true;
			b.connectedBosses = new[] { other.GetComponent<Boss>() };
			// Health 2 with no invulnerability means the second Hit, made right after the first
			// phase change, kills the boss within 8 frames.
			b.hitEffectDelay = b.killDelay = 0.05f;
			Breakable br = go.GetComponent<Breakable>();
			br.health = 2;
			br.invulnTime = 0f;
		}, typeof(Boss), typeof(Breakable), typeof(SkeletonAnimation));
		Boss boss = bossGo.GetComponent<Boss>();
		// Eight frames (0.16 s) pass both bosses' 0.1 s initial delays, and the 0.05 s taunt time
		// has started the taunt.
		Engine.Step(8);
		Assert.True(HasChild(bossGo, "ShotA"));
		Assert.True(HasChild(other, "ShotD"));
		Assert.Equal("STUR_Taunt", boss.animation.AnimationName);

		// The first hit moves the boss to set 1, clears its set-0 shots, freezes the player and
		// plays the front-hit animation.
		Assert.True(bossGo.GetComponent<Breakable>().Hit());
		Engine.Step();
		Assert.Equal(1, boss.currSet);
		Assert.False(HasChild(bossGo, "ShotA"));
		Assert.True(player.GetComponent<PlayerInput>().disableControl);
		Assert.Equal("STUR_HitFront", boss.animation.AnimationName);
		Engine.Step(12);
		Assert.False(player.GetComponent<PlayerInput>().disableControl);
		Assert.True(HasChild(bossGo, "ShotB"));

		bossGo.GetComponent<Breakable>().Hit();
		Engine.Step(8);
		Assert.True(bossGo == null);
		Assert.Empty(Engine.Exceptions);
	}

	// Serialized fields are never null in the editor, so every part of a step is filled.
	static TimeMovement Movement(MovementFunction function, float rotation, Vector3 direction, CircularMovement circle = null, SinCosMovement wave = null) =>
		new TimeMovement { time = 0.2f, function = function, rotation = rotation, linearMovement = new LinearMovement { direction = direction },
			circularMovement = circle ?? new CircularMovement(), sinCosMovement = wave ?? new SinCosMovement() };

	[Fact]
	public void MoverWaitsForLevelStartThenRunsLinearRotatingCircularAndSinStepsOnItsPlaneAndStops()
	{
		// An inactive transition as the instance keeps TimeMove from starting, so five frames
		// leave the platform where it was.
		GameObject blocker = new GameObject("Transition");
		blocker.SetActive(false);
		LevelTransition.instance = blocker.AddComponent<LevelTransition>();
		GameObject platform = new GameObject("Platform");
		GameObject mover = Make("Mover", go =>
		{
			go.transform.position = new Vector3(0, 0, 2);
			// The platform child sits one unit right of the mover at z 2, and every step moves it
			// in that z plane.
			platform.transform.parent = go.transform;
			platform.transform.position = new Vector3(1, 0, 2);
			go.GetComponent<TimeMove>().loop = false;
			// Three 0.2 s steps: linear at 5 units a second turning 90° a second, a circle about a
			// point one unit up, then a sine wave. With loop off the mover disables after the last
			// step.
			go.GetComponent<TimeMove>().movements = new[]
			{
				Movement(MovementFunction.linear, 90, new Vector3(5, 0, 0)),
				Movement(MovementFunction.circular, 0, Vector3.zero, new CircularMovement { speed = 10, centrePoint = Vector3.up }),
				Movement(MovementFunction.sin, 0, Vector3.zero, null, new SinCosMovement { speed = 10, amplitude = 2, period = 1 }),
			};
		}, typeof(TimeMove));
		Engine.Step(5);
		Assert.Equal(new Vector3(1, 0, 2), platform.transform.position);

		LevelTransition.instance = null;
		Engine.Step(10);
		// Ten frames are 0.2 s, the whole linear step: x goes 1 + 5 × 0.2 = 2 and the z angle 90 ×
		// 0.2 = 18°.
		Assert.Equal(2f, platform.transform.position.x, 3);
		Assert.Equal(18f, platform.transform.eulerAngles.z, 1);
		Engine.Step(30);
		// The other 30 frames cover the last two 0.2 s steps, and the mover turns itself off.
		Assert.False(mover.GetComponent<TimeMove>().enabled);
		// The end adds to x 2 a circle ending at angle π + 0.2 about the centre one unit up, and a
		// wave adding 0.2 across and Sin(0.2) up; z stays 2.
		Near(new Vector3(2 + Mathf.Sin(Mathf.PI + 0.2f) + 0.2f, 1 + Mathf.Cos(Mathf.PI + 0.2f) + Mathf.Sin(0.2f), 2), platform.transform.position);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ZoneRunsItsTargetWhilePlayersAreInsideAndAPunchButtonTogglesAfterItsCooldown()
	{
		// Each target starts with its TimeMove disabled, so only a trigger can turn it on.
		TimeMove Mover() => Make("Mover", go =>
		{
			go.GetComponent<TimeMove>().movements = new[] { Movement(MovementFunction.linear, 0, Vector3.right) };
			go.GetComponent<TimeMove>().enabled = false;
		}, typeof(TimeMove)).GetComponent<TimeMove>();
		TimeMove moved = Mover(), punched = Mover();
		TriggerScript zone = Make("Zone", go => { go.GetComponent<TriggerScript>().triggerTimeMove = true; go.GetComponent<TriggerScript>().targets = new[] { moved.gameObject }; }, typeof(TriggerScript)).GetComponent<TriggerScript>();
		// The button acts on punches with a 0.1 s cooldown and no sounds, toggling its target each
		// time.
		TriggerScript button = Make("Button", go =>
		{
			TriggerScript t = go.GetComponent<TriggerScript>();
			(t.onPunch, t.triggerTimeMove, t.cooldownSeconds, t.targets, t.buttonSounds) = (true, true, 0.1f, new[] { punched.gameObject }, new string[0]);
		}, typeof(TriggerScript)).GetComponent<TriggerScript>();
		Collider[] players = new Collider[2];
		for (int i = 0; i < 2; i++)
		{
			players[i] = Make("Player" + i, go => go.tag = "Player", typeof(BoxCollider)).GetComponent<Collider>();
		}
		Engine.Step();

		// The zone keeps its target running while any player is inside, so one leaving is not
		// enough. A destroyed player counts as gone without sending an exit.
		Engine.SendMessageTo(zone.gameObject, "OnTriggerEnter", players[0]);
		Engine.SendMessageTo(zone.gameObject, "OnTriggerEnter", players[1]);
		Assert.True(moved.enabled);
		Engine.SendMessageTo(zone.gameObject, "OnTriggerExit", players[0]);
		Assert.True(moved.enabled);
		Object.Destroy(players[1].gameObject);
		Engine.Step(2);
		Assert.False(moved.enabled);

		// Hit starts the target, and a second Hit inside 0.1 s is refused. After 6 frames (0.12 s)
		// the cooldown is over and the next Hit toggles it off.
		Assert.True(button.Hit());
		Assert.True(punched.enabled);
		Assert.False(button.Hit());
		Engine.Step(6);
		Assert.True(punched.enabled);
		Assert.True(button.Hit());
		Assert.False(punched.enabled);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TimeScaleGrowsFromNothingThenEasesThroughItsKeyframesAndLoops()
	{
		// Grows to firstScale (2, 2) over 0.09 s, then goes to each scale in turn over its time:
		// (4, 2) over 0.2 s and (1, 1) over 0.1 s.
		GameObject go = Make("Grower", g =>
		{
			TimeScale ts = g.GetComponent<TimeScale>();
			(ts.firstTime, ts.firstScale, ts.times, ts.scales) = (0.09f, new Vector2(2, 2), new[] { 0.2f, 0.1f }, new[] { new Vector2(4, 2), new Vector2(1, 1) });
		}, typeof(TimeScale));
		Engine.Step();
		// One frame in, it is still below full size as it grows from zero.
		Assert.True(go.transform.localScale.x < 1);
		Engine.Step(5);
		// x 2.2 is one tenth of the way from 2 to 4.
		Near(new Vector3(2.2f, 2, 1), go.transform.localScale);
		Engine.Step(10);
		Near(new Vector3(4, 2, 1), go.transform.localScale);
		Engine.Step(6);
		Near(new Vector3(1, 1, 1), go.transform.localScale);
		Engine.Step();
		// One frame after reaching (1, 1) it is a tenth of the way to (4, 2), so the loop restarts
		// at the keyframes, not at the growth from zero.
		Near(new Vector3(1.3f, 1.1f, 1), go.transform.localScale);
	}

	[Fact]
	public void FacePlayerTurnsTowardTheTargetButNoFurtherThanItsLimitFromUp()
	{
		GameObject target = new GameObject("Target");
		target.transform.position = new Vector3(1, 2, 0);
		// A maxSpeed of 1000 lets the turret finish turning within the frames, and maxFromVert 45
		// caps its tilt from up.
		GameObject turret = Make("Turret", go => { FacePlayer f = go.GetComponent<FacePlayer>(); (f.maxSpeed, f.maxFromVert, f.targetOverride) = (1000, 45, target); }, typeof(FacePlayer));
		Engine.Step(10);
		Near(new Vector3(1, 2, 0).normalized, turret.transform.up);
		// The direction (5, -1) is about 101° from up, over the limit, so the turret stops at 45°,
		// pointing along (1, 1).
		target.transform.position = new Vector3(5, -1, 0);
		Engine.Step(10);
		Near(new Vector3(1, 1, 0).normalized, turret.transform.up);
	}

	[Fact]
	public void FacePlayerKeepsItsAimOnceTheTargetLeavesAndFlipsOnceToStayUpright()
	{
		GameObject target = new GameObject("Target");
		target.transform.position = new Vector3(1, 1, 0);
		// The target moves from (1, 1), about 1.4 away, to (1, 9), about 9.1 away, past
		// maxTrackDist 5, so the aim stays where it was.
		GameObject away = Make("Away", go => { FacePlayer f = go.GetComponent<FacePlayer>(); (f.maxSpeed, f.maxTrackDist, f.targetOverride, f.useRight) = (1000, 5, target, true); }, typeof(FacePlayer));
		GameObject upright = Make("Upright", go =>
		{
			// Starts turned -90°; keepUpright flips its y scale to -1 once, and with that flip its
			// up points away from the target, along -(1, 1).
			go.transform.rotation = Quaternion.Euler(0, 0, -90);
			FacePlayer f = go.GetComponent<FacePlayer>();
			(f.maxSpeed, f.targetOverride, f.keepUpright) = (1000, target, true);
		}, typeof(FacePlayer));
		Engine.Step(20);
		Vector3 aim = away.transform.up;
		target.transform.position = new Vector3(1, 9, 0);
		Engine.Step(20);
		Near(aim, away.transform.up);
		Engine.Step();
		Near(aim, away.transform.up);

		target.transform.position = new Vector3(1, 1, 0);
		Engine.Step(20);
		Assert.Equal(-1f, upright.transform.localScale.y);
		Engine.Step();
		Assert.Equal(-1f, upright.transform.localScale.y);
		Near(-new Vector3(1, 1, 0).normalized, upright.transform.up);
	}

	[Fact]
	public void BreakableTakesAllowedHitsOutsideItsInvulnerabilityThenDropsCountsAndDies()
	{
		Counter counter = Make("Counter", null, typeof(Counter)).GetComponent<Counter>();
		GameObject drop = Prefab("Drop");
		// Health 2 and 0.1 s of invulnerability; only hits of kind "3" count, it adds to the
		// counter, and it drops a clone of Drop on death.
		GameObject enemy = Make("Enemy", go =>
		{
			go.transform.position = new Vector3(3, 1, 0);
			Breakable b = go.GetComponent<Breakable>();
			(b.health, b.invulnTime, b.onlyAffectedBy, b.isCounted, b.spawnOnDeath) = (2, 0.1f, "3", true, new[] { drop });
		}, typeof(Breakable), typeof(BoxCollider));
		Breakable breakable = enemy.GetComponent<Breakable>();
		Engine.Step();

		// Hit(1, 2) is refused by onlyAffectedBy "3", Hit(1, 3) lands, and a repeat at once is
		// refused. After 6 frames (0.12 s) the next hit lands and takes the last health.
		Assert.False(breakable.Hit(1, 2));
		Assert.True(breakable.Hit(1, 3));
		Assert.False(breakable.Hit(1, 3));
		Engine.Step(6);
		Assert.True(breakable.Hit(1, 3));
		Engine.Step();
		Assert.True(enemy == null);
		Assert.Equal(1, counter.currentCount);
		// The drop appears where the enemy stood.
		Near(new Vector3(3, 1, 0), GameObject.Find("Drop(Clone)").transform.position);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SpawnerSpawnsRotatedShortLivedChildrenOnItsTimerAndPausesDuringATransition()
	{
		GameObject crate = Prefab("Crate");
		// First spawn at 0.05 s, then one every 0.1 s; each crate is turned 30° on z, parented to
		// the spawner and destroyed after 0.15 s.
		GameObject spawner = Make("Spawner", go =>
		{
			PrefabSpawner p = go.GetComponent<PrefabSpawner>();
			(p.prefab, p.initialSpawn, p.spawnTime, p.customRotation, p.parentToSpawner, p.suicideTime, p.setColors) = (crate, 0.05f, 0.1f, new Vector3(0, 0, 30), true, 0.15f, new int[0]);
		}, typeof(PrefabSpawner));
		int Crates() => spawner.GetComponentsInChildren<Transform>().Count(t => t.name == "Crate(Clone)");
		// Four frames (0.08 s) pass the first spawn.
		Engine.Step(4);
		Assert.Equal(1, Crates());
		Assert.Equal(30f, spawner.transform.GetChild(0).eulerAngles.z, 2);
		Engine.Step(6);
		Assert.Equal(2, Crates());

		// With a transition set, 20 frames leave the count at 2: both spawning and the 0.15 s
		// lifetime are held. Once cleared, one crate expires within 3 frames and a new one comes 3
		// later.
		GameObject blocker = new GameObject("Transition");
		blocker.SetActive(false);
		LevelTransition.instance = blocker.AddComponent<LevelTransition>();
		Engine.Step(20);
		Assert.Equal(2, Crates());
		LevelTransition.instance = null;
		Engine.Step(3);
		Assert.Equal(1, Crates());
		Engine.Step(3);
		Assert.Equal(2, Crates());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SpringLaunchesABreakableAlongItsUpOnlyFromWithinItsAngle()
	{
		GameObject spring = Make("Spring", go =>
		{
			// Turned -90° so its up is +x: an instant launch along up with force 10, only for
			// contacts within 45° of that.
			go.transform.rotation = Quaternion.Euler(0, 0, -90);
			SpringJump s = go.GetComponent<SpringJump>();
			(s.isInstant, s.useUp, s.maxIncomingAngle, s.appliedForce) = (true, true, 45, new Vector3(0, 10, 0));
		}, typeof(SpringJump), typeof(BoxCollider));
		Rigidbody Crate(Vector3 at) => Make("Crate", go => { go.tag = "Breakable"; go.transform.position = at; }, typeof(BoxCollider), typeof(Rigidbody)).GetComponent<Rigidbody>();
		Rigidbody beside = Crate(new Vector3(1, 0, 0)), above = Crate(new Vector3(0, 1, 0));
		Engine.Step();
		// The crate at (1, 0) comes in along the spring's up and is launched at (10, 0, 0). The
		// one at (0, 1) is 90° off and stays still.
		Engine.SendMessageTo(spring, "OnCollisionStay", new Collision(beside.GetComponent<Collider>()));
		Engine.SendMessageTo(spring, "OnCollisionStay", new Collision(above.GetComponent<Collider>()));
		Near(new Vector3(10, 0, 0), beside.velocity);
		Near(Vector3.zero, above.velocity);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void BombCountsDownHangingThenDropsAndExplodesOnceOnImpact()
	{
		GameObject label = new GameObject("Count");
		label.AddComponent<TextMesh>();
		Engine.Register(null, label);
		// The Count object is registered so the bomb can clone it for its countdown text;
		// detonation time is 2.
		GameObject bomb = Make("Bomb", go => (go.GetComponent<Bomb>().detonationTime, go.GetComponent<Bomb>().countdownPrefab, go.GetComponent<Bomb>().explosion) = (2, label, Prefab("Blast")),
			typeof(Rigidbody), typeof(SpriteRenderer), typeof(BoxCollider), typeof(Bomb));
		string Shown() => GameObject.Find("Count(Clone)")?.GetComponent<TextMesh>().text;
		Engine.Step();
		Assert.Equal("2", Shown());
		// While counting down it hangs, with its collider and gravity off.
		Assert.False(bomb.GetComponent<Collider>().enabled || bomb.GetComponent<Rigidbody>().useGravity);
		// Twenty-six frames in the text reads 1; after 46 the countdown clone is gone and the bomb
		// falls with its collider on.
		Engine.Step(25);
		Assert.Equal("1", Shown());
		Engine.Step(20);
		Assert.Null(Shown());
		Assert.True(bomb.GetComponent<Collider>().enabled && bomb.GetComponent<Rigidbody>().useGravity);

		// Two impacts in a row make only one Blast; the sprite hides at once and the bomb is
		// destroyed within 45 frames.
		Engine.SendMessageTo(bomb, "OnCollisionEnter", new Collision());
		Engine.SendMessageTo(bomb, "OnCollisionEnter", new Collision());
		Engine.Step();
		Assert.Single(Object.FindObjectsOfType<Transform>().Where(t => t.name == "Blast(Clone)"));
		Assert.False(bomb.GetComponent<SpriteRenderer>().enabled);
		Engine.Step(45);
		Assert.True(bomb == null);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CollectablesScoreIntoTheCounterWhichShowsTheCountAndEndsTheRoundOnce()
	{
		Make("Camera", go => go.tag = "MainCamera", typeof(Camera));
		GameObject transition = new GameObject("Transition");
		GameObject inner = new GameObject("Inner");
		inner.transform.parent = transition.transform;
		inner.AddComponent<LevelTransition>().enabled = false;
		Engine.Register(null, transition);
		LevelTransition.instance = null; // set by the prefab's own Awake while it was built
		GameObject managerGo = new GameObject("GameManager");
		// Inactive, so GameManager's own Awake and Update never run; only its instance and
		// transition prefab are used.
		managerGo.SetActive(false);
		GameManager.instance = managerGo.AddComponent<GameManager>();
		GameManager.instance.transition = transition;
		// targetCount 2; the counter text reads collected/target.
		Counter counter = Make("Counter", go => go.GetComponent<Counter>().targetCount = 2, typeof(Counter), typeof(TextMesh)).GetComponent<Counter>();
		GameObject respawning = Make("Coin", go => go.GetComponent<Collectable>().respawnTime = 0.1f, typeof(Collectable), typeof(BoxCollider));
		GameObject single = Make("Coin", null, typeof(Collectable), typeof(BoxCollider));
		GameObject player = new GameObject("Player");
		// Inactive too: only the tag, playerNum 1 and the collider matter to the coins.
		player.SetActive(false);
		player.tag = "Player";
		player.AddComponent<MovementController>().playerNum = 1;
		Collider touch = player.AddComponent<BoxCollider>();
		Engine.Step();
		Assert.Equal("0/2", counter.GetComponent<TextMesh>().text);

		// Two stays in one frame count once: the respawning coin turns its collider off after the
		// first and back on after 0.1 s (6 frames).
		Engine.SendMessageTo(respawning, "OnTriggerStay", touch);
		Engine.SendMessageTo(respawning, "OnTriggerStay", touch);
		Assert.Equal("1/2", counter.GetComponent<TextMesh>().text);
		Assert.False(respawning.GetComponent<Collider>().enabled);
		Engine.Step(6);
		Assert.True(respawning.GetComponent<Collider>().enabled);
		// The single coin and the respawned one bring the count to 2. That ends the round for
		// player 1 with exactly one Transition clone.
		Engine.SendMessageTo(single, "OnTriggerStay", touch);
		Engine.SendMessageTo(respawning, "OnTriggerStay", touch);
		Engine.Step();
		Assert.True(single == null);
		Assert.Equal("2/2", counter.GetComponent<TextMesh>().text);
		Assert.Equal(1, LevelTransition.instance.playerNumber);
		Assert.Single(Object.FindObjectsOfType<Transform>().Where(t => t.name == "Transition(Clone)"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SceneryFollowsTheMovingCameraAtItsDepthOrOffset()
	{
		// The camera moves at dir (2, 1) a second: 10 frames are 0.2 s, so (0.4, 0.2).
		GameObject cam = Make("Camera", go => { go.tag = "MainCamera"; go.GetComponent<BackMover>().dir = new Vector3(2, 1, 0); }, typeof(Camera), typeof(BackMover));
		// At depth 10 the hills follow half the camera's x, 0.2, and lockY keeps their y at 0.
		GameObject layer = Make("Hills", go => { go.transform.position = new Vector3(0, 0, 10); go.GetComponent<Parallax>().lockY = true; }, typeof(Parallax));
		// The cloud stays at the camera plus its offset (1, 0, 0) but keeps its own z of 5.
		GameObject follower = Make("Cloud", go =>
		{
			go.transform.position = new Vector3(0, 0, 5);
			(go.GetComponent<FollowTarget>().target, go.GetComponent<FollowTarget>().offset) = (cam.transform, Vector3.right);
		}, typeof(FollowTarget));
		Engine.Step(10);
		Near(new Vector3(0.4f, 0.2f, 0), cam.transform.position);
		Near(new Vector3(0.2f, 0, 10), layer.transform.position);
		Near(new Vector3(1.4f, 0.2f, 5), follower.transform.position);
	}

	[Fact]
	public void SpriteFlickersAfterItsDelayAndAnEffectMovesToItsTargetThenGoes()
	{
		Renderer sprite = Make("Ghost", go => (go.GetComponent<SpriteFlicker>().flickerTime, go.GetComponent<SpriteFlicker>().startAfter) = (0.1f, 0.1f), typeof(SpriteRenderer), typeof(SpriteFlicker)).GetComponent<Renderer>();
		GameObject target = new GameObject("Target");
		target.transform.position = new Vector3(3, 0, 0);
		GameObject spark = Make("Spark", null, typeof(MoveTowards));
		// The spark heads for (3, 0, 0) at 10 units a second, so after 10 frames (0.2 s) it has
		// covered 2. Within 4 more it has arrived and been destroyed.
		spark.GetComponent<MoveTowards>().Initialize(target, 10, true);
		Engine.Step(10);
		Assert.True(sprite.enabled);
		Near(new Vector3(2, 0, 0), spark.transform.position);
		Engine.Step(4);
		Assert.True(spark == null);
		Engine.Step(2);
		Assert.False(sprite.enabled);
		Engine.Step(5);
		Assert.True(sprite.enabled);
	}

	// A laser pointing along +x (its up turned to the right).
	static Laser Beam(Vector3 at, int colour, System.Action<Laser> setup) => Make("Laser", go =>
	{
		go.transform.position = at;
		go.transform.rotation = Quaternion.Euler(0, 0, -90);
		// laserInt indexes GameManager.colorSet (1 is blue below). Each laser gets a
		// ParticleSystem Sparks prefab and an empty colour sequence before setup adds its own
		// fields.
		Laser l = go.GetComponent<Laser>();
		(l.laserInt, l.sparks, l.colorSequence) = (colour, Prefab("Sparks", null, typeof(ParticleSystem)), "");
		setup(l);
	}, typeof(LineRenderer), typeof(Laser)).GetComponent<Laser>();

	[Fact]
	public void LasersTakeThePaletteColourReflectOffMirrorsStunOrKillPlayersAndBreakCratesUnlessTheBackplaneMatches()
	{
		Scene(16);
		GameManager.instance.colorSet = new[] { Color.red, Color.blue, Color.green, Color.yellow };
		// The stun laser from x -4 reaches the first player at x 0. The kill laser from x 14
		// points away from the second player at x 10 and reaches it only after the mirror at x 17.
		MovementController stunned = Player(0, new Vector3(0, 1, 0)), killed = Player(1, new Vector3(10, 1, 0));
		Laser stunner = Beam(new Vector3(-4, 1, 0), 1, l => l.stunForce = 5);
		Beam(new Vector3(14, 1, 0), 3, l => (l.stunPlayer, l.killPlayer, l.reflectEnabled) = (false, true, true));
		Make("Mirror", go => go.transform.position = new Vector3(17, 1, 0), typeof(BoxCollider));
		// The crate at y 6 is in the path of the breaking laser of colour 2. The backplane's
		// number 2 matches that colour, so the crate survives until the number is set to 0.
		GameObject crate = Make("Crate", go => { go.tag = "Breakable"; go.transform.position = new Vector3(0, 6, 0); }, typeof(BoxCollider));
		Beam(new Vector3(-4, 6, 0), 2, l => l.destroyBreakable = true);
		BackPlane back = Make("Back", go =>
		{
			go.layer = LayerMask.NameToLayer("BackPlane");
			go.transform.position = new Vector3(0, 0, 10);
			go.GetComponent<BoxCollider>().size = new Vector3(60, 60, 1);
			(go.GetComponent<BackPlane>().backNumber, go.GetComponent<BackPlane>().followsCamera, go.GetComponent<BackPlane>().moveBack) = (2, false, false);
		}, typeof(BoxCollider), typeof(BackPlane)).GetComponent<BackPlane>();
		Engine.Step(3);
		// The line takes the palette colour at half alpha, the sparks at full alpha.
		Assert.Equal(new Color(0, 0, 1, 0.5f), stunner.GetComponent<LineRenderer>().startColor);
		Assert.Equal(Color.blue, stunner.GetComponentInChildren<ParticleSystem>().startColor);
		Assert.True(stunned.getStunned());
		Assert.True(killed == null);
		Assert.True(crate != null);

		back.backNumber = 0;
		Engine.Step(2);
		Assert.True(crate == null);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LaserLineFollowsEveryMirrorOfItsChainUpToTheBounceLimit()
	{
		Scene(16);
		// From x 0 along +x with mirrors at x 5 and -5 and a bounce limit of 3.
		LineRenderer line = Beam(new Vector3(0, 1, 0), 1, l => (l.reflectEnabled, l.bounceLimit) = (true, 3)).GetComponent<LineRenderer>();
		Make("Mirror", go => go.transform.position = new Vector3(5, 1, 0), typeof(BoxCollider));
		GameObject far = Make("Mirror", go => go.transform.position = new Vector3(-5, 1, 0), typeof(BoxCollider));
		Engine.Step(3);
		// Four points: the start, then the mirror at 5, the mirror at -5 and the one at 5 again,
		// where the limit ends it. Each hit is half a unit short of a unit box's centre, drawn at
		// z -1.
		Assert.Equal(4, line.positionCount);
		Near(new Vector3(-4.5f, 1, -1), line.GetPosition(2));
		Near(new Vector3(4.5f, 1, -1), line.GetPosition(3));

		// Moving the far mirror moves point 2 on the next frame, so the path is traced every
		// frame.
		far.transform.position = new Vector3(-7, 1, 0);
		Engine.Step();
		Near(new Vector3(-6.5f, 1, -1), line.GetPosition(2));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void HazardsStunOrKillPlayersWithACooldownArrowsAimKillAndStickAndDestroyersSpareTheirList()
	{
		Scene();
		MovementController first = Player(0, new Vector3(0, 1, 0)), second = Player(1, new Vector3(5, 1, 0)), third = Player(2, new Vector3(10, 1, 0));
		// The spikes stun with a 0.5 s cooldown; the saw kills instead of stunning.
		GameObject stunner = Make("Spikes", go => (go.GetComponent<HitPlayer>().hitCooldown, go.GetComponent<HitPlayer>().stunForce) = (0.5f, 5), typeof(BoxCollider), typeof(HitPlayer));
		GameObject killer = Make("Saw", go => (go.GetComponent<HitPlayer>().stunPlayer, go.GetComponent<HitPlayer>().killPlayer) = (false, true), typeof(BoxCollider), typeof(HitPlayer));
		Engine.Step();
		Engine.SendMessageTo(stunner, "OnTriggerStay", first.GetComponent<Collider>());
		Engine.SendMessageTo(killer, "OnTriggerStay", third.GetComponent<Collider>());
		Engine.Step(3);
		Assert.True(first.getStunned());
		Assert.True(third == null);
		// The second player, touched 3 frames after the first hit, is not stunned. Touched again
		// 31 frames (0.62 s) after that hit, it is.
		Engine.SendMessageTo(stunner, "OnTriggerStay", second.GetComponent<Collider>());
		Engine.Step(3);
		Assert.False(second.getStunned());
		Engine.Step(25);
		Engine.SendMessageTo(stunner, "OnTriggerStay", second.GetComponent<Collider>());
		Engine.Step(3);
		Assert.True(second.getStunned());

		GameObject arrow = Make("Arrow", go =>
		{
			go.transform.position = new Vector3(0, 8, 0);
			(go.GetComponent<Rigidbody>().velocity, go.GetComponent<Rigidbody>().useGravity) = (new Vector3(3, 3, 0), false);
			(go.GetComponent<Destroyer>().justKillPlayers, go.GetComponent<Destroyer>().dontKillNumber) = (true, 0);
		}, typeof(BoxCollider), typeof(Rigidbody), typeof(Destroyer), typeof(Arrow));
		Engine.Step();
		// Flying at (3, 3), the arrow's z angle is 315°, which turns its up onto (1, 1), its
		// direction of flight.
		Assert.Equal(315f, arrow.transform.eulerAngles.z, 1);
		// It kills the player it strikes, sparing only dontKillNumber 0, and it sticks in the
		// floor with its Rigidbody removed.
		Engine.SendMessageTo(arrow, "OnCollisionEnter", new Collision(second.GetComponent<Collider>()));
		Engine.SendMessageTo(arrow, "OnCollisionEnter", new Collision(GameObject.Find("Floor").GetComponent<Collider>()));
		Engine.Step();
		Assert.True(second == null);
		Assert.Null(arrow.GetComponent<Rigidbody>());

		// The pit destroys whatever enters except objects on its list; the coin destroys itself
		// when a player touches it.
		GameObject kept = new GameObject("Kept"), crate = new GameObject("Crate");
		GameObject destroyer = Make("Pit", go => go.GetComponent<Destroyer>().dontKillAnyOfThesePlox = new[] { kept }, typeof(BoxCollider), typeof(Destroyer));
		GameObject coin = Make("Coin", null, typeof(BoxCollider), typeof(DestroyOnTouch));
		Engine.SendMessageTo(destroyer, "OnTriggerStay", kept.AddComponent<BoxCollider>());
		Engine.SendMessageTo(destroyer, "OnTriggerStay", crate.AddComponent<BoxCollider>());
		Engine.SendMessageTo(coin, "OnTriggerEnter", first.GetComponent<Collider>());
		Engine.Step();
		Assert.True(kept != null && crate == null && coin == null);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ForceZoneLiftsAndTurnsPlayersAndPushesBombsPlatformsSinkUnderPlayersAndRiseAndGravityScales()
	{
		Scene();
		MovementController player = Player(0, new Vector3(0, 1, 0));
		// A 10 by 10 trigger pushing (0, 40), with alignPlayer turning players to the force.
		GameObject zone = Make("Zone", go =>
		{
			(go.GetComponent<ForceZone>().force, go.GetComponent<ForceZone>().alignPlayer) = (new Vector2(0, 40), true);
			(go.GetComponent<BoxCollider>().size, go.GetComponent<BoxCollider>().isTrigger) = (new Vector3(10, 10, 1), true);
		}, typeof(BoxCollider), typeof(MeshRenderer), typeof(ForceZone));
		GameObject platform = new GameObject("Platform");
		platform.transform.position = new Vector3(20, 0, 0);
		// The scale lowers the platform at downSpeed 10 while weighed and raises it at upSpeed 5
		// after.
		GameObject scale = Make("Scale", go => (go.GetComponent<SinkOnWeight>().target, go.GetComponent<SinkOnWeight>().downSpeed, go.GetComponent<SinkOnWeight>().upSpeed) = (platform, 10, 5), typeof(BoxCollider), typeof(SinkOnWeight));
		Make("Gravity", go => go.GetComponent<GravityOverride>().gravityMultiplier = 0.5f, typeof(GravityOverride));
		Vector3 gravity = Physics.gravity;
		Engine.Step();
		Engine.SendMessageTo(scale, "OnTriggerEnter", player.GetComponent<Collider>());
		for (int i = 0; i < 10; i++)
		{
			Engine.SendMessageTo(zone, "OnTriggerStay", player.GetComponent<Collider>());
			Engine.Step();
		}
		// Ten frames in the aligning zone turn the player's up to point down and lift it faster
		// than 5.
		Near(Vector3.down, player.GetUpDir());
		Assert.True(player.GetComponent<Rigidbody>().velocity.y > 5);
		GameObject bomb = Make("Bomb", go => (go.GetComponent<Bomb>().detonationTime, go.GetComponent<Bomb>().countdownPrefab) = (9, Prefab("Count", null, typeof(TextMesh))),
			typeof(Rigidbody), typeof(SpriteRenderer), typeof(BoxCollider), typeof(Bomb));
		Engine.SendMessageTo(zone, "OnTriggerStay", bomb.GetComponent<Collider>());
		Assert.True(bomb.GetComponent<Rigidbody>().velocity.y > 0.5f);   // an aligning zone pushes bombs too
		Assert.Equal(gravity * 0.5f, Physics.gravity);
		Assert.Equal(-1f, platform.transform.position.y, 3);

		Engine.SendMessageTo(scale, "OnTriggerExit", player.GetComponent<Collider>());
		Engine.Step(19);
		Assert.Equal(-0.05f, platform.transform.position.y, 3);
		Engine.Step();
		// The platform stops exactly at its start rather than overshooting.
		Near(new Vector3(20, 0, 0), platform.transform.position);

		// After a scene load a new override halves the base gravity again, not the already halved
		// value.
		Engine.LoadNow(10);
		Make("Gravity", go => go.GetComponent<GravityOverride>().gravityMultiplier = 0.5f, typeof(GravityOverride));
		Engine.Step();
		Assert.Equal(gravity * 0.5f, Physics.gravity);
		Make("Gravity", go => go.GetComponent<GravityOverride>().gravityMultiplier = 0.5f, typeof(GravityOverride));
		Engine.Step(2);
		Assert.Equal(gravity * 0.5f, Physics.gravity);   // a second override scales the same base
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ASyncedMoverFollowsItsClocksTime()
	{
		// A wave of speed 10 and amplitude 2; only the period differs between the two movers.
		SinCosMovement Wave(float period) => new SinCosMovement { speed = 10, amplitude = 2, period = period };
		// Each mover has one 10 s cos step on its child platform, and otherTimeMover links its
		// time to another mover's.
		GameObject Mover(float period, TimeMove clock) => Make("Mover", go =>
		{
			new GameObject("Platform").transform.parent = go.transform;
			(go.GetComponent<TimeMove>().movements, go.GetComponent<TimeMove>().otherTimeMover) = (new[] { Movement(MovementFunction.cos, 0, Vector3.zero, null, Wave(period)) }, clock);
			go.GetComponent<TimeMove>().movements[0].time = 10;
		}, typeof(TimeMove));
		TimeMove clock = Mover(1, null).GetComponent<TimeMove>();
		Engine.Step(10);
		// Made 10 frames after the clock, yet driven by the clock's time c.
		Transform synced = Mover(2, clock).transform.GetChild(0);
		Engine.Step(3);
		float c = clock.getTime();
		Near(new Vector3(c, Mathf.Cos(c), 0), clock.transform.GetChild(0).position);
		// With period 2 its x is 2c against the clock's c, while y is Cos(c) for both.
		Near(new Vector3(2 * c, Mathf.Cos(c), 0), synced.position);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SpawnerGivesItsPlatformsTheColourSequenceInTurnResolvingRandomEntriesOnce()
	{
		Scene();
		GameObject block = Prefab("Block", null, typeof(SpriteRenderer), typeof(BoxCollider), typeof(Platform));
		// Spawns at once and every frame after, with the colour list 2, -1, 0.
		GameObject spawner = Make("Spawner", go =>
		{
			PrefabSpawner p = go.GetComponent<PrefabSpawner>();
			(p.prefab, p.initialSpawn, p.spawnTime, p.parentToSpawner, p.setColors) = (block, 0, 0, true, new[] { 2, -1, 0 });
		}, typeof(PrefabSpawner));
		Engine.Step(5);
		int[] colours = Enumerable.Range(0, 5).Select(i => spawner.transform.GetChild(i).GetComponent<Platform>().specificColor).ToArray();
		// Five platforms take the list in turn and wrap: 2, r, 0, 2, r. The -1 entry is drawn once
		// as r in 0 to 3 and then reused.
		Assert.Equal(new[] { 2, colours[1], 0, 2, colours[1] }, colours);
		Assert.InRange(colours[1], 0, 3);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SpritesTexturesAndFadesCycleOnTheirTimersGroupsMatchAndAlphaAndScrollHold()
	{
		Sprite a = new Sprite(), b = new Sprite();
		Texture tex = new Texture2D(1, 1);
		// Both switchers change every 0.05 s; the fader shows each sprite for 0.04 s and blends
		// over 0.08 s.
		SpriteRenderer switcher = Make("Switch", go => (go.GetComponent<SpriteFastSwitch>().sprites, go.GetComponent<SpriteFastSwitch>().secondsForChange) = (new[] { a, b }, new[] { 0.05f, 0.05f }),
			typeof(SpriteRenderer), typeof(SpriteFastSwitch)).GetComponent<SpriteRenderer>();
		Renderer texSwitcher = Make("TexSwitch", go => (go.GetComponent<TextureFastSwitch>().textures, go.GetComponent<TextureFastSwitch>().secondsForChange) = (new Texture[] { null, tex }, new[] { 0.05f, 0.05f }),
			typeof(MeshRenderer), typeof(TextureFastSwitch)).GetComponent<Renderer>();
		SpriteRenderer fader = Make("Fader", go => (go.GetComponent<FadingSprites>().sprites, go.GetComponent<FadingSprites>().showSeconds, go.GetComponent<FadingSprites>().transitionSeconds) = (new[] { a, b }, 0.04f, 0.08f),
			typeof(SpriteRenderer), typeof(FadingSprites)).GetComponent<SpriteRenderer>();
		SpriteRenderer first = new GameObject("First").AddComponent<SpriteRenderer>(), second = new GameObject("Second").AddComponent<SpriteRenderer>();
		Sprite[] group0 = { new Sprite(), new Sprite(), new Sprite() }, group1 = { new Sprite(), new Sprite(), new Sprite() };
		Make("Group", go => (go.GetComponent<GroupSpriteChange>().spriteGroups, go.GetComponent<GroupSpriteChange>().gameObjects) = (new[] { new SpriteGroup { sprites = group0 }, new SpriteGroup { sprites = group1 } }, new[] { first, second }), typeof(GroupSpriteChange));
		SpriteRenderer seeThrough = Make("Glass", go => go.GetComponent<RuntimeTransparency>().alpha = 0.3f, typeof(SpriteRenderer), typeof(RuntimeTransparency)).GetComponent<SpriteRenderer>();
		Renderer scroller = Make("Belt", go =>
		{
			go.transform.localScale = new Vector3(4, 1, 1);
			(go.GetComponent<ScrollTexture>().scale, go.GetComponent<ScrollTexture>().speed, go.GetComponent<ScrollTexture>().colorOverride) = (new Vector2(2, 1), new Vector2(1, 0), Color.red);
		}, typeof(MeshRenderer), typeof(ScrollTexture)).GetComponent<Renderer>();
		// Three frames in, the texture switcher's first entry is null and its renderer is off; at
		// 6 frames it shows tex and is on again.
		Engine.Step(3);
		Assert.Same(a, switcher.sprite);
		Assert.False(texSwitcher.enabled);
		Assert.Equal(0.5f, fader.color.a, 3);
		Assert.Same(a, fader.sprite);
		// The group changer picks the same index in both groups for its two renderers.
		Assert.Equal(System.Array.IndexOf(group0, first.sprite), System.Array.IndexOf(group1, second.sprite));
		Assert.NotNull(first.sprite);
		// Making the glass opaque red shows that alpha 0.3 is applied again on a later frame.
		seeThrough.color = Color.red;
		Engine.Step(3);
		Assert.Same(b, switcher.sprite);
		Assert.True(texSwitcher.enabled);
		Assert.Same(tex, texSwitcher.material.GetTexture("_MainTex"));
		Assert.Equal(1f, fader.color.a, 3);
		Assert.Same(b, fader.sprite);
		Assert.Equal(new Color(1, 0, 0, 0.3f), seeThrough.color);
		Assert.Equal(new Vector2(2, 1), scroller.material.GetTextureScale("_MainTex"));
		Assert.Equal(0.06f, scroller.material.GetTextureOffset("_MainTex").x, 3);
		Assert.Equal(Color.red, scroller.material.color);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LightningElectrifiesAPlayerInItsStripOnceAndADeathTrailTurnsWithItsPlayerAndFades()
	{
		Scene();
		// The electrified marker is set on the level manager's PowerupsController before the
		// player exists.
		GameObject.Find("_LevelManager").GetComponent<PowerupsController>().electrifiedHueObject = Prefab("Electrified", null);
		MovementController player = Player(0, new Vector3(0, 1, 0));
		Engine.Step();
		// Made one frame after the player and checked one frame later: lightning at x 0.5 strikes
		// the player at x 0 in its first frame.
		Make("Lightning", go => go.transform.position = new Vector3(0.5f, 1, 0), typeof(LightningHit));
		Engine.Step();
		Assert.True(player.getStunned());
		Assert.Single(player.GetComponentsInChildren<Transform>(), t => t.name == "Electrified(Clone)");
		Assert.All(player.GetComponentsInChildren<MeshRenderer>(), m => Assert.False(m.enabled));

		TrailRenderer trail = Make("Trail", null, typeof(TrailRenderer), typeof(ParticleDeath)).GetComponent<TrailRenderer>();
		Engine.Step(2);
		trail.transform.parent = player.transform;
		// Given 0.2 s once parented to the player. Five frames later its y angle follows the
		// player's facing and its time is fading; by 15 frames, past 0.2 s, it is 0.
		trail.GetComponent<ParticleDeath>().Initialize(0.2f, false);
		Engine.Step(5);
		Assert.Equal(player.IsLookingRight() ? 270f : 90f, trail.transform.eulerAngles.y, 1);
		Assert.InRange(trail.time, 0.1f, 4.9f);
		Engine.Step(10);
		Assert.Equal(0f, trail.time);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WaterWavesItsTopEdge()
	{
		Mesh mesh = Make("Water", go =>
		{
			// vertRes 2 across a width of 5.5 gives 11 columns, so 12 vertices in each of two rows
			// (24), and 11 quads × 6 = 66 triangle indices.
			go.transform.localScale = new Vector3(5.5f, 2, 1);
			(go.GetComponent<Water>().vertRes, go.GetComponent<Water>().waveHeight, go.GetComponent<Water>().noiseScale) = (2, 1, 3);
		}, typeof(MeshFilter), typeof(MeshRenderer), typeof(Water)).GetComponent<MeshFilter>().mesh;
		Engine.Step(3);
		Vector3[] verts = mesh.vertices;
		Assert.Equal(24, verts.Length);
		Assert.Equal(66, mesh.triangles.Length);
		Assert.All(verts.Take(12), v => Assert.Equal(-0.5f, v.y));
		// The top row is 0.5 plus half the Perlin noise sampled at world x over noiseScale 3; the
		// bottom row stays flat at -0.5.
		Assert.All(verts.Skip(12), v => Assert.Equal(0.5f + Mathf.PerlinNoise(v.x * 5.5f / 3, 0) / 2, v.y, 4));
		Assert.True(verts.Skip(12).Select(v => v.y).Distinct().Count() > 1);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WalkerTurnsAtTheLedgeChaserHeadsForTheNearestPlayerAndSpritesKeepTheirFacingSizeAndUpright()
	{
		// The walker starts at x 1 on a floor 4 wide, from -2 to 2, at speed 5, and turns back at
		// the ledge.
		Floor(new Vector3(0, -0.5f, 0), new Vector3(4, 1, 1));
		GameObject walker = Make("Walker", go => { go.transform.position = new Vector3(1, 0.5f, 0); go.GetComponent<Walker>().speed = 5; }, typeof(BoxCollider), typeof(Walker));
		Floor(new Vector3(20, -0.5f, 0), new Vector3(8, 1, 1));
		Floor(new Vector3(22.5f, 0.25f, 0), new Vector3(2, 0.5f, 1));
		GameObject big = Make("Big", go => { go.transform.position = new Vector3(20, 1, 0); go.transform.localScale = new Vector3(2, 2, 1); go.GetComponent<Walker>().speed = 0; }, typeof(BoxCollider), typeof(Walker));
		Make("Near", go => { go.tag = "Player"; go.transform.position = new Vector3(-3, 0, 0); });
		Make("Far", go => { go.tag = "Player"; go.transform.position = new Vector3(6, 0, 0); });
		// Starting at (0, 5), the chaser is about 5.8 from the player at -3 and 7.8 from the one
		// at 6, so it heads left; flipXWithMove sets its x scale to -1.
		GameObject chaser = Make("Chaser", go => { go.transform.position = new Vector3(0, 5, 0); go.GetComponent<Chaser>().faceMoveDir = false; go.GetComponent<EnemyScale>().flipXWithMove = true; }, typeof(Chaser), typeof(EnemyScale), typeof(DontRotate));
		GameObject eye = Child(chaser, "Eye", typeof(EnemyScale));
		eye.GetComponent<EnemyScale>().lockX = true;
		GameObject shell = Child(chaser, "Shell", typeof(DontRotateWithParent));
		GameObject upright = Child(Make("Tilted", go => go.transform.rotation = Quaternion.Euler(0, 0, 30)), "Upright", typeof(DontRotate));
		// Tilted 30° after creation; DontRotate brings it upright again.
		chaser.transform.rotation = Quaternion.Euler(0, 0, 30);
		Engine.Step(10);
		Assert.Equal(-1f, walker.transform.localScale.x);
		Assert.InRange(walker.transform.position.x, 1.2f, 1.6f);
		Assert.Equal(0.5f, walker.transform.position.y, 3);
		Near(Vector3.up, big.transform.up);
		Engine.Step(10);
		Assert.InRange(walker.transform.position.x, 0, 1);

		// The y scale of 2 is set mid-run. The eye's lockX keeps its world x scale at 1 as the
		// parent flips, and the shell keeps a world scale of 1.
		chaser.transform.localScale = new Vector3(1, 2, 1);
		Engine.Step(20);
		Assert.True(chaser.transform.position.x < -1);
		Assert.Equal(-1f, chaser.transform.localScale.x);
		Assert.Equal(1f, eye.transform.lossyScale.x, 3);
		Near(Vector3.up, chaser.transform.up);
		Near(Vector3.up, upright.transform.up);
		Near(Vector3.one, shell.transform.lossyScale);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ClamperShutsAfterItsOpenTimeAndReopensAndAStompFromAboveHitsAndBounces()
	{
		Scene();
		MovementController above = Player(0, new Vector3(0, 2, 0)), beside = Player(1, new Vector3(3, 0.5f, 0));
		// Open 0.11 s and closed 1.2 s, with two shells under it, health 2 and hits taken from
		// above.
		GameObject clamper = Make("Clamper", go =>
		{
			go.transform.position = new Vector3(0, 0.5f, 0);
			Clamper c = go.GetComponent<Clamper>();
			(c.openTime, c.closeTime, c.leftShell, c.rightShell) = (0.11f, 1.2f, new GameObject("Left"), new GameObject("Right"));
			c.leftShell.transform.parent = c.rightShell.transform.parent = go.transform;
			(go.GetComponent<Breakable>().health, go.GetComponent<Breakable>().hitFromAbove) = (2, true);
		}, typeof(AudioSource), typeof(BoxCollider), typeof(SkeletonAnimation), typeof(Breakable), typeof(Clamper));
		Breakable breakable = clamper.GetComponent<Breakable>();
		// Seven frames (0.14 s) pass the open time, so it contracts. At 1.18 s it is shut, with
		// its collider off and the right shell at local (1, 0, -0.1). By 1.38 s it expands with
		// its collider on.
		Engine.Step(7);
		Assert.Equal("Contract", clamper.GetComponent<SkeletonAnimation>().AnimationName);
		Engine.Step(52);
		Assert.False(clamper.GetComponent<Collider>().enabled);
		Near(new Vector3(1, 0, -0.1f), clamper.GetComponent<Clamper>().rightShell.transform.localPosition);
		Engine.Step(10);
		Assert.Equal("Expand", clamper.GetComponent<SkeletonAnimation>().AnimationName);
		Assert.True(clamper.GetComponent<Collider>().enabled);

		// The player beside it does no damage; the player above, at y 2 over the clamper's 0.5,
		// takes one health off and bounces up at 8.
		Engine.SendMessageTo(clamper, "OnTriggerEnter", beside.GetComponent<Collider>());
		Assert.Equal(2, breakable.health);
		Engine.SendMessageTo(clamper, "OnTriggerEnter", above.GetComponent<Collider>());
		Assert.Equal(1, breakable.health);
		Assert.Equal(8f, above.GetComponent<Rigidbody>().velocity.y, 3);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CameraTriggerStartsTheAutoScrollOnceAPlayerEnters()
	{
		Scene();
		// Two players are in, and the camera holds at (0, 0, -10) until the trigger is entered.
		Player(0, new Vector3(-1, 1, 0));
		MovementController player = Player(1, new Vector3(-2, 1, 0));
		GameObject trigger = Make("Trigger", go => (go.GetComponent<CameraTrigger>().scrollSpeedOverride, go.GetComponent<CameraTrigger>().scrollDirOverride) = (5, Vector3.down),
			typeof(BoxCollider), typeof(CameraTrigger));
		Transform cam = Camera.main.transform;
		Engine.Step(3);
		Near(new Vector3(0, 0, -10), cam.position);

		Engine.SendMessageTo(trigger, "OnTriggerEnter", player.GetComponent<Collider>());
		Engine.Step(15);
		Assert.True(trigger == null);
		Near(new Vector3(0, -1.5f, -10), cam.position);   // 0.3 s at its speed, its way
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TimeOverrideSetsTheTimeScaleOnceTheCountdownIsOverUnlessBlocked()
	{
		Scene();
		Make("StartingGrid", go =>
		{
			StartingGrid g = go.GetComponent<StartingGrid>();
			(g.startingTimer, g.goPrefab) = (0.05f, Prefab("Go", null, typeof(TextMesh)));
			g.adventureScorecard = Make("Scorecard", s => s.GetComponent<SpriteRenderer>().enabled = false, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		}, typeof(StartingGrid));
		// Half time scale once the 0.05 s countdown is over: still 1 at 2 frames (0.04 s), 0.5 at
		// 4.
		TimeOverride slow = Make("Slow", go => go.GetComponent<TimeOverride>().timeModifier = 0.5f, typeof(TimeOverride)).GetComponent<TimeOverride>();
		Engine.Step(2);
		Assert.Equal(1f, Time.timeScale);
		Engine.Step(2);
		Assert.Equal(0.5f, Time.timeScale);
		(slow.blocked, Time.timeScale) = (true, 1);
		// Blocked, the override leaves the scale at the 1 the test set.
		Engine.Step();
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Engine.Exceptions);
	}
}
