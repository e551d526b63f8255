using System.Linq;
using UnityEngine;
using Xunit;

public class PowerupAndColourTests : GameTest
{
	static readonly Color[] Palette = { Color.red, Color.blue, Color.green, Color.yellow };

	// A running level (scene 16) with the game manager, camera and level manager object, offline as master.
	static PowerupsController Level(int gameMode, System.Action<PowerupsController> setup = null)
	{
		PhotonNetwork.offlineMode = true;
		Engine.SetScenes(BootScene.Scenes);
		Make("_GameManager", go => {
			GameManager gm = go.GetComponent<GameManager>();
			gm.gameMode = gameMode;
			gm.colorSet = (Color[])Palette.Clone();
			gm.colourPalettes = new ColourSet[6];
			for (int i = 0; i < 6; i++)
			{
				gm.colourPalettes[i] = new ColourSet { palette = (ColourPalette)i, colours = Palette.Select(c => c * (1f - i / 10f)).ToArray() };
			}
		}, typeof(PhotonView), typeof(GameManager), typeof(CostumesManager), typeof(PlayerSpawner));
		GameManager.instance.GetComponent<CostumesManager>().costumes = new[] {
			new Costume { character = true, name = "Hue", code = "HUE", palette = Enumerable.Range(0, 10).Select(i => new Color(i / 10f, 0, 0, 1)).ToArray() },
			new Costume { character = true, femaleSkeleton = true, name = "Val", code = "VAL", palette = new Color[10] } };
		Engine.LoadNow(16);
		Make("Main Camera", go => { go.tag = "MainCamera"; go.GetComponent<Camera>().orthographic = true; go.GetComponent<Camera>().orthographicSize = 13; go.transform.position = new Vector3(0, 0, -10); },
			typeof(Camera), typeof(QuickGreyscale), typeof(AudioHighPassFilter));
		Camera.main.GetComponent<QuickGreyscale>().enabled = false;
		GameObject icon = Prefab("Icon", typeof(MeshRenderer), typeof(TextureFastSwitch), typeof(Suicide), typeof(SpriteFlicker));
		icon.GetComponent<TextureFastSwitch>().textures = new Texture[2];
		icon.GetComponent<TextureFastSwitch>().secondsForChange = new[] { 1f, 1f };
		icon.GetComponent<Suicide>().seconds = 5;
		Make("Floor", go => { go.layer = LayerMask.NameToLayer("Platform"); go.transform.position = Vector3.down; go.GetComponent<BoxCollider>().size = new Vector3(40, 1, 4); }, typeof(BoxCollider));
		GameObject particles = Prefab("Particles", typeof(ParticleSystem));
		return Make("_LevelManager", go => {
			LevelManager lm = go.GetComponent<LevelManager>();
			lm.enabled = false;
			lm.cameraWaypoint = new Transform[0];
			PowerupsController pc = go.GetComponent<PowerupsController>();
			pc.howManyPowerups = 10;
			pc.respawnSeconds = 1;
			pc.extraPunch = new bool[9];
			pc.imgObject = icon;
			pc.powerupTextures = new Texture[10];
			pc.powerupPackages = new PowerupPackage[0];
			pc.lightningObject = pc.electrifiedHueObject = pc.electrifiedValObject = pc.shockParticlesObject = pc.whiteScreenObject = particles;
			pc.timeSlowParticleObject = pc.switchParticleObject = pc.grayScaleParticleObject = pc.mimicryParticleObject = pc.cameraInverseParticleObject = particles;
			setup?.Invoke(pc);
		}, typeof(LevelManager), typeof(PowerupsController)).GetComponent<PowerupsController>();
	}

	static GameObject Prefab(string name, params System.Type[] components)
	{
		GameObject go = Make(name, null, components);
		Engine.Register(null, go);
		return go;
	}

	// A player as the spawner makes it: both skeletons under it, the costume's one shown.
	static MovementController Player(int num, Vector3 position)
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
		}, typeof(Rigidbody), typeof(BoxCollider), typeof(MovementController), typeof(PlayerInput));
		return player.GetComponent<MovementController>();
	}

	static PowerupBox Box(Vector3 position, System.Action<PowerupBox> setup = null)
	{
		GameObject holder = new GameObject("Powerups");
		return Make("Box", go => {
			go.tag = "Powerup";
			go.transform.parent = holder.transform;
			go.transform.position = position;
			PowerupBox box = go.GetComponent<PowerupBox>();
			box.myParticles = new ParticleSystem[0];
			setup?.Invoke(box);
		}, typeof(MeshRenderer), typeof(BoxCollider), typeof(PhotonView), typeof(PowerupBox)).GetComponent<PowerupBox>();
	}

	[Fact]
	public void TouchedBoxHidesGivesItsPowerupAndRespawns()
	{
		PowerupsController pc = Level(0, p => p.howManyPowerups = 2);
		MovementController player = Player(0, Vector3.zero);
		PowerupBox[] boxes = Enumerable.Range(0, 3).Select(i => Box(new Vector3(i * 5, 0, 0), b => { b.onContact = true; b.specificPowerup = PowerupTypes.speedBoost; })).ToArray();
		Engine.Step(2);
		Assert.Equal(2, boxes.Count(b => b.GetComponent<Collider>().enabled));

		PowerupBox box = boxes.First(b => b.GetComponent<Collider>().enabled);
		float walk = player.maxWalk;
		Engine.SendMessageTo(box.gameObject, "OnTriggerEnter", player.collider);
		Assert.False(box.GetComponent<Renderer>().enabled);
		Assert.False(box.GetComponent<Collider>().enabled);
		Engine.Step(55);
		Assert.Equal(walk * 2, player.maxWalk);
		Assert.True(box.GetComponent<Collider>().enabled);
		Assert.True(box.GetComponent<Renderer>().enabled);

		GameManager.instance.powerupPackage = PowerupPackageTypes.pureSkill;
		PowerupBox late = Box(Vector3.up * 5);
		Engine.Step(2);
		Assert.False(late);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LookPowerupsTakeHoldAndWearOffKeepingEachPlayersSuperPunch()
	{
		PowerupsController pc = Level(3, p => { p.superPunchSeconds = 20; p.grayscaleSeconds = 2; });
		MovementController user = Player(2, Vector3.zero), other = Player(5, Vector3.right * 6);
		AnimationSetter look = other.sprite.GetComponent<AnimationSetter>();
		Engine.Step(2);
		Color ownColour = other.playerColor;
		pc.GetAPowerup(5, PowerupTypes.superPunch);
		pc.GetAPowerup(2, PowerupTypes.grayScale);
		Engine.Step(80);
		Assert.True(pc.extraPunch[5] && look.hasSuperPunch);
		Assert.NotNull(other.GetComponentInChildren<TextureFastSwitch>());
		Assert.True(Camera.main.GetComponent<QuickGreyscale>().enabled);

		pc.GetAPowerup(2, PowerupTypes.mimicry);
		Engine.Step(80);
		Assert.Equal(user.playerColor, other.playerColor);
		Assert.True(look.hasSuperPunch);

		pc.GetAPowerup(2, PowerupTypes.lightning);
		Engine.Step(60);
		Assert.False(other.sprite.enabled);
		Assert.False(Camera.main.GetComponent<QuickGreyscale>().enabled);
		Engine.Step(300);
		Assert.True(other.sprite.enabled && look.hasSuperPunch);
		Engine.Step(60);
		Assert.Equal(ownColour, other.playerColor);
		Assert.Empty(Engine.Exceptions);
	}
}
