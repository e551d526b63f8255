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

	[Fact]
	public void UnlocksAreSavedAndDlcComesOnlyFromSteam()
	{
		Boot();
		Assert.Equal(new[] { DownloadableContent.lilac }, UnlockTracker.dlcs);
		Assert.True(UnlockTracker.GetUnlocked("CHAR_LILC_GUEST") && UnlockTracker.GetUnlocked("MUS_MainLoop"));
		Assert.False(UnlockTracker.GetUnlocked("CHAR_SNOW") || UnlockTracker.GetUnlocked("CHAR_SPCE"));
		Assert.True(UnlockTracker.SetUnlocked("ART_001 Run GMP Gallery"));
		Assert.False(UnlockTracker.SetUnlocked("ART_001 Run GMP Gallery"));
		Assert.True(UnlockTracker.SetUnlocked("ART_051 GMP Space"));
		Assert.Equal(1, StatTracker.GetStat("numGalleryUnlocks"));
		StatTracker.SaveStats();

		SteamStandIn.InstallDlc(522170);
		SteamStandIn.InstallDlc(505015);
		StatTracker.ResetStats();
		Assert.Contains("ART_051 GMP Space", SaveManager.saveFile.unlocks);
		Assert.Contains(DownloadableContent.spaceAdventure, UnlockTracker.dlcs);
		Assert.True(UnlockTracker.GetUnlocked("ART_001 Run GMP Gallery"));
		foreach (string unlock in new[] { "CHAR_SNOW", "MUS_WinterLoop", "CHAR_DOCT", "CHAR_MAGC", "CHAR_STMP", "CHAR_SPCE", "MUS_SpaceBoss" })
		{
			Assert.True(UnlockTracker.GetUnlocked(unlock), unlock);
		}
		Assert.False(GameManager.instance.unlockAllCheat);
		Assert.Empty(Engine.Exceptions);
	}

	static AudioClip Clip(string path, int samples)
	{
		AudioClip clip = AudioClip.Create(path.Substring(path.LastIndexOf('/') + 1), samples, 1, 44100, false);
		Engine.Register(path, clip);
		return clip;
	}

	[Fact]
	public void MusicPlaysIntroThenLoopMatchesTimeAndCrossFades()
	{
		BootScene.Setup();
		Clip("Music/MainIntro", 1000);
		AudioClip loop = Clip("Music/MainLoop", 2000);
		Clip("Music/Other", 4000);
		MusicManager.SetVolume(0.5f);
		MusicManager.SetPitch(1.2f);

		Make("Setter", go => go.GetComponent<MusicSetter>().newSong = "MainIntro", typeof(MusicSetter));
		Engine.Step();
		MusicPlayer player = Object.FindObjectOfType<MusicPlayer>();
		Assert.Equal("MainIntro", MusicManager.GetWhatIsPlaying());
		Assert.Equal(1.2f, player.source.pitch);
		player.source.timeSamples = 999;
		Engine.Step();
		Assert.Equal("MainLoop", MusicManager.GetWhatIsPlaying());
		Assert.True(MusicManager.GetIsPlaying("MainIntro") && player.source.loop);

		player.source.timeSamples = 1000;
		MusicManager.Play("Other", true, 0, true);
		Assert.Equal(2000, player.source.timeSamples);
		MusicManager.Play("MainLoop", true, 0.5f);
		Engine.Step(2);
		Assert.Equal("Other", MusicManager.GetWhatIsPlaying());
		Engine.Step(60);
		Assert.Same(loop, player.source.clip);
		Assert.Equal(0.5f, player.source.volume);
		Assert.Empty(Engine.Exceptions);
	}

	static AudioSource Playing(AudioClip clip) => System.Array.Find(Object.FindObjectsOfType<AudioSource>(), a => a.clip == clip && a.isPlaying);

	[Fact]
	public void SoundsPlayAtTheirVolumesAndMissingClipsAreHarmless()
	{
		SoundManager.sfxVol = 0.4f;
		SoundManager.playerVol = 0.7f;
		AudioClip scroll = Clip("Sound/GUI/MenuScroll", 4410);
		AudioClip select = Clip("Sound/Player/STUR/STURSelect1", 4410);
		AudioClip whoosh = Clip("Sound/Player/Combat/GroundSmashWhoosh", 4410);
		Clip("Sound/Player/HUE/HUETaunt", 4410);

		Assert.False(SoundManager.Play("Missing"));
		Assert.False(SoundManager.PlayVoice("Select", false, 0, 0, "TIKI"));
		Assert.Null(SoundManager.PlayTaunt(true));
		Assert.True(SoundManager.PlayMenuScroll());
		Assert.True(SoundManager.PlayVoice("Select", false, 0, 0, "SPST"));
		Assert.True(SoundManager.PlayCombat(2));
		Assert.Equal(0.7f, SoundManager.PlayTaunt(false, 0, "HUE").volume);
		Assert.Equal(0.4f, Playing(scroll).volume);
		Assert.Equal(0.7f, Playing(select).volume);
		Assert.InRange(Playing(whoosh).pitch, 0.9f, 1.1f);

		Engine.Step(20);
		Assert.Empty(Object.FindObjectsOfType<AudioSource>());
		Assert.Empty(Engine.Exceptions);
	}
}
