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

	static int Popups() => GameObject.FindObjectsOfType<Transform>().Length;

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
}
