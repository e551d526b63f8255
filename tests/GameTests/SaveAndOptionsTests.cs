using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SaveAndOptionsTests : GameTest
{
	// A restart: a fresh engine and save in memory, the trackers' once-a-run flags cleared, then the boot.
	static void Restart()
	{
		Engine.Reset();
		SaveManager.saveFile = new SaveFile();
		foreach (Type tracker in new[] { typeof(StatTracker), typeof(AchievementTracker), typeof(UnlockTracker) })
			tracker.GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		BootScene.Setup();
		GameManager.instance.GetComponent<AchievementViewer>().achievements = new[] {
			new AchievementViewer.Achievement("first", "First"), new AchievementViewer.Achievement("second", "Second") };
		Engine.Step(150);
	}

	[Fact]
	public void ProgressIsSavedAtOnceOrWhenAbleAndBackAfterARestart()
	{
		Restart();
		SaveManager.SaveBool("AdventureStartAnimSeen", true);
		Engine.Step();
		Assert.Contains("AdventureStartAnimSeen", File.ReadAllText(SaveManager.FilePath()));

		StatTracker.ModStat("numJump", 3);
		AchievementTracker.CompleteAchievement("second");
		Assert.True(SaveManager.prioritySave);
		Engine.Step();
		Assert.False(SaveManager.prioritySave);
		SaveManager.FileLoad();
		Assert.Equal("numJump", SaveManager.LoadStatArray()[0].key);
		Assert.Equal(3, SaveManager.LoadStatArray()[0].value);

		Restart();
		Assert.Empty(Engine.Exceptions);
		Assert.True(SaveManager.LoadBool("AdventureStartAnimSeen"));
		Assert.False(SaveManager.LoadBool("AdventureStartAnimSeen2"));
		Assert.False(AchievementTracker.GetAchievement("first"));
		Assert.True(AchievementTracker.GetAchievement("second"));
	}

	[Fact]
	public void DeleteSaveDataItemWipesTheSaveForGood()
	{
		Restart();
		SaveManager.SaveBool("AdventureStartAnimSeen", true);
		SaveManager.saveFile.adventureFirstTime = false;
		UnlockTracker.SetUnlocked("POSTER_TEST");
		StatTracker.SaveStats(true);
		Engine.Step();

		GameObject next = Make("Back", null, typeof(MenuObject));
		Make("Delete", go => { MenuObject item = go.GetComponent<MenuObject>(); item.dELETESAVEDATA = true; item.next = next; item.selected = true; }, typeof(MenuObject));
		Engine.Step(10);
		Engine.Press(KeyCode.Return);
		Engine.Step(2);
		Assert.True(next.GetComponent<MenuObject>().selected);
		Assert.False(SaveManager.LoadBool("AdventureStartAnimSeen"));
		Assert.False(UnlockTracker.GetUnlocked("POSTER_TEST"));

		Restart();
		Assert.Empty(Engine.Exceptions);
		Assert.False(SaveManager.LoadBool("AdventureStartAnimSeen"));
		Assert.True(SaveManager.saveFile.adventureFirstTime);
		Assert.False(UnlockTracker.GetUnlocked("POSTER_TEST"));
	}
}
