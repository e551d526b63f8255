using System.Linq;
using UnityEngine;
using Xunit;

public class LevelObjectTests : GameTest
{
	static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		Engine.Register(null, go);
		return go;
	}

	static Boss.AttackSet Set(float initialDelay, params GameObject[] prefabs) =>
		new Boss.AttackSet { initialDelay = initialDelay, set = prefabs.Select(p => new Boss.Attack { prefab = p, delay = 10f }).ToArray() };

	static bool HasChild(GameObject go, string name) => go.GetComponentsInChildren<Transform>().Any(t => t.name == name + "(Clone)");

	[Fact]
	public void BossFiresSetsTauntsFreezesPlayersBetweenPhasesAndDies()
	{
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
			b.attacks[1].playerDelay = 0.2f;
			b.attacks[1].playAnimationAutomatically = true;
			b.tauntTime = 0.05f;
			b.freezePlayerOnNext = true;
			b.connectedBosses = new[] { other.GetComponent<Boss>() };
			b.hitEffectDelay = b.killDelay = 0.05f;
			Breakable br = go.GetComponent<Breakable>();
			br.health = 2;
			br.invulnTime = 0f;
		}, typeof(Boss), typeof(Breakable), typeof(SkeletonAnimation));
		Boss boss = bossGo.GetComponent<Boss>();
		Engine.Step(8);
		Assert.True(HasChild(bossGo, "ShotA"));
		Assert.True(HasChild(other, "ShotD"));
		Assert.Equal("STUR_Taunt", boss.animation.AnimationName);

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
}
