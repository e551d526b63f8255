using Steamworks;
using UnityEngine;
using Xunit;

public class StatsAndSoundTests : GameTest
{
	static readonly AchievementTracker.AchievementData.CheckStat[] ThreeJumps = { new AchievementTracker.AchievementData.CheckStat("numJump", 3) };

	// The boot's GameManager with these achievements and a blank pop-up prefab; stats, achievements
	// and unlocks are then loaded afresh.
	static AchievementViewer Boot(params AchievementViewer.Achievement[] achievements)
	{
		SaveManager.saveFile = new SaveFile();
		GameObject display = new GameObject("AchievementDisplay");
		Engine.Register(null, display);
		GameObject gm = Make("_GameManager", go =>
		{
			go.GetComponent<AchievementViewer>().achievements = achievements;
			go.GetComponent<AchievementViewer>().achievementDisplay = display;
			go.GetComponent<CostumesManager>().costumes = new[] { new Costume { character = true, name = "Hue", code = "HUE" } };
		}, typeof(PhotonView), typeof(GameManager), typeof(CostumesManager), typeof(AchievementViewer));
		StatTracker.ResetStats();
		return gm.GetComponent<AchievementViewer>();
	}

	static int Popups() => System.Array.FindAll(GameObject.FindObjectsOfType<Transform>(), t => t.name.StartsWith("AchievementDisplay(")).Length;

	[Fact]
	public void StatsKeepInSteamAndWatchersCompleteAchievements()
	{
		SteamUserStats.SetStat("numJump", 1);
		Boot(new AchievementViewer.Achievement("jumper", "Jumper", "", ThreeJumps));

		Assert.True(SteamUserStats.GetStat("numPunch", out int punches));
		Assert.Equal(0, punches);
		Assert.True(SaveManager.saveFile.statsSaved);
		StatTracker.ModStat("numJump", 1);
		Assert.False(AchievementTracker.GetAchievement("jumper"));
		StatTracker.ModStat("numJump", 1);
		Assert.Equal(3, StatTracker.GetStat("numJump"));
		Assert.True(AchievementTracker.GetAchievement("jumper"));
		StatTracker.SetStat("numPunch", 5);
		Assert.Equal(5, StatTracker.GetStat("numPunch"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AchievementsSaveSetSteamAndPopUpOneAtATimeThenGrantUnlock()
	{
		Boot(new AchievementViewer.Achievement("hue", "Hue Friend", "", new[] { "CHAR_HUE" }), new AchievementViewer.Achievement("two", "Second"));

		Assert.True(AchievementTracker.CompleteAchievement("hue"));
		Assert.True(AchievementTracker.CompleteAchievement("two"));
		Assert.False(AchievementTracker.CompleteAchievement("hue"));
		Assert.False(AchievementTracker.CompleteAchievement(5));
		Assert.Equal(new[] { true, true }, SaveManager.LoadBoolArray("Achievements"));
		Assert.True(SteamUserStats.GetAchievement("two", out bool achieved) && achieved);

		Engine.Step();
		Assert.Equal(1, Popups());
		for (int frame = 0; frame < 600 && !UnlockTracker.GetUnlocked("CHAR_HUE"); frame++)
		{
			Engine.Step();
			Assert.True(Popups() <= 1);
		}
		Assert.True(UnlockTracker.GetUnlocked("CHAR_HUE"));
		Assert.Empty(Engine.Exceptions);
	}
}
