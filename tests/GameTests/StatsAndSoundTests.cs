/*
 * Checks stats, achievements and unlocks as they pass between the save and Steamworks, then music
 * and sound playback, then the gallery menu. The Boot overload puts a list of achievements on the
 * game manager's viewer before the base boot loads them. Clip makes silent mono clips and
 * registers them at resource paths where the music and sound managers look. Gallery builds a
 * gallery viewer with its child renderers and texts, plus a row of linked thumbnail items whose
 * first one is selected, and the gallery facts drive it with key taps.
 */
using Steamworks;
using UnityEngine;
using Xunit;

public class StatsAndSoundTests : GameTest
{
	/// <summary>
	/// One condition: the numJump stat reaching 3.
	/// </summary>
	static readonly AchievementTracker.AchievementData.CheckStat[] ThreeJumps = { new AchievementTracker.AchievementData.CheckStat("numJump", 3) };

	// The boot with these achievements, set before its splash loads the stats, achievements and unlocks.
	AchievementViewer Boot(params AchievementViewer.Achievement[] achievements)
	{
		BootScene.Setup();
		AchievementViewer viewer = GameManager.instance.GetComponent<AchievementViewer>();
		viewer.achievements = achievements;
		// The base boot runs after the achievements are set, so its load reads this list.
		base.Boot();
		return viewer;
	}

	/// <summary>
	/// Counts achievement popups on screen by the name that Instantiate gives each copy of the
	/// popup.
	/// </summary>
	static int Popups() => System.Array.FindAll(GameObject.FindObjectsOfType<Transform>(), t => t.name.StartsWith("AchievementDisplay(")).Length;

	[Fact]
	public void StatsKeepInSteamAndWatchersCompleteAchievements()
	{
		// Steam already holds one jump before the boot, so after loading, the first ModStat makes
		// 2 and only the second reaches 3.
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
		// Two achievements, the first granting a gallery unlock; index 5 is beyond this list of
		// two.
		Boot(new AchievementViewer.Achievement("art", "Gallery", "", new[] { "ART_001 Run GMP Gallery" }), new AchievementViewer.Achievement("two", "Second"));

		Assert.True(AchievementTracker.CompleteAchievement("art"));
		Assert.True(AchievementTracker.CompleteAchievement("two"));
		// A repeat completion, or one by an index that isn't in the list, returns false.
		Assert.False(AchievementTracker.CompleteAchievement("art"));
		Assert.False(AchievementTracker.CompleteAchievement(5));
		Assert.Equal(new[] { true, true }, SaveManager.LoadBoolArray("Achievements"));
		Assert.True(SteamUserStats.GetAchievement("two", out bool achieved) && achieved);

		Engine.Step();
		// Two achievements were completed, but only one popup shows at a time; the loop below
		// checks that through up to 600 frames until the unlock arrives.
		Assert.Equal(1, Popups());
		for (int frame = 0; frame < 600 && !UnlockTracker.GetUnlocked("ART_001 Run GMP Gallery"); frame++)
		{
			Engine.Step();
			Assert.True(Popups() <= 1);
		}
		Assert.True(UnlockTracker.GetUnlocked("ART_001 Run GMP Gallery"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void UnlocksAreSavedAndDlcComesOnlyFromSteam()
	{
		Boot();
		// At boot, lilac is the only DLC listed and its guest character and the main loop are
		// unlocked, while DLC characters are not.
		Assert.Equal(new[] { DownloadableContent.lilac }, UnlockTracker.dlcs);
		Assert.True(UnlockTracker.GetUnlocked("CHAR_LILC_GUEST") && UnlockTracker.GetUnlocked("MUS_MainLoop"));
		Assert.False(UnlockTracker.GetUnlocked("CHAR_SNOW") || UnlockTracker.GetUnlocked("CHAR_SPCE"));
		Assert.True(UnlockTracker.SetUnlocked("ART_001 Run GMP Gallery"));
		// SetUnlocked returns true only when the unlock is new.
		Assert.False(UnlockTracker.SetUnlocked("ART_001 Run GMP Gallery"));
		Assert.True(UnlockTracker.SetUnlocked("ART_051 GMP Space"));
		Assert.Equal(1, StatTracker.GetStat("numGalleryUnlocks"));
		StatTracker.SaveStats();

		SteamStandIn.InstallDlc(522170);
		SteamStandIn.InstallDlc(505015);
		// After the two DLC installs and ResetStats, unlocks saved earlier are kept, and the
		// installed content adds the space adventure DLC and its characters and music.
		StatTracker.ResetStats();
		Assert.Contains("ART_051 GMP Space", SaveManager.saveFile.unlocks);
		Assert.Contains(DownloadableContent.spaceAdventure, UnlockTracker.dlcs);
		Assert.True(UnlockTracker.GetUnlocked("ART_001 Run GMP Gallery"));
		foreach (string unlock in new[] { "CHAR_SNOW", "MUS_WinterLoop", "CHAR_DOCT", "CHAR_MAGC", "CHAR_STMP", "CHAR_SPCE", "MUS_SpaceBoss" })
		{
			Assert.True(UnlockTracker.GetUnlocked(unlock), unlock);
		}
		Assert.Empty(Engine.Exceptions);
	}

	static AudioClip Clip(string path, int samples)
	{
		// A silent mono 44100 Hz clip named after the last path part, so "Music/MainIntro" becomes
		// "MainIntro".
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
		Clip("Music/SoloLoop", 3000);
		MusicManager.SetVolume(0.5f);
		MusicManager.SetPitch(1.2f);
		// SoloIntro has no clip, so its loop SoloLoop is what plays.
		MusicManager.Play("SoloIntro");                 // no intro clip: the queued loop plays at once
		Engine.Step();
		Assert.Equal("SoloLoop", MusicManager.GetWhatIsPlaying());

		Make("Setter", go => go.GetComponent<MusicSetter>().newSong = "MainIntro", typeof(MusicSetter));
		Engine.Step();
		MusicPlayer player = Object.FindObjectOfType<MusicPlayer>();
		Assert.Equal("MainIntro", MusicManager.GetWhatIsPlaying());
		Assert.Equal(1.2f, player.source.pitch);
		// With the intro one sample from its end, the next frame moves on to the looping MainLoop,
		// which still counts as the MainIntro song.
		player.source.timeSamples = 999;
		Engine.Step();
		Assert.Equal("MainLoop", MusicManager.GetWhatIsPlaying());
		Assert.True(MusicManager.GetIsPlaying("MainIntro") && player.source.loop);

		player.source.timeSamples = 1000;
		// Matching time keeps the same fraction of the song: 1000 of MainLoop's 2000 samples is
		// half way, and half of Other's 4000 samples is 2000.
		MusicManager.Play("Other", true, 0, true);
		Assert.Equal(2000, player.source.timeSamples);
		MusicManager.Play("MainLoop", true, 0.5f);
		Engine.Step(2);
		// A second crossfade to MainLoop starts before the first has ended; once the fades finish,
		// one source plays MainLoop at the set volume of 0.5.
		MusicManager.Play("MainLoop", true, 0.5f);     // a second fade before the first ends
		Engine.Step(2);
		Assert.Equal("Other", MusicManager.GetWhatIsPlaying());
		Engine.Step(60);
		Assert.Same(loop, player.source.clip);
		Assert.Equal(0.5f, player.source.volume);
		Assert.Single(player.GetComponents<AudioSource>(), a => a.isPlaying);
		MusicManager.Pause(true);
		Assert.False(MusicManager.GetIsPlaying());
		MusicManager.Pause(false);
		Assert.Equal("MainLoop", MusicManager.GetWhatIsPlaying());
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// The first audio source playing this clip, or null if none is.
	/// </summary>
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

		// A missing sound, a voice for a character with no clip and a taunt with no clip all fail
		// without throwing.
		Assert.False(SoundManager.Play("Missing"));
		Assert.False(SoundManager.PlayVoice("Select", false, 0, 0, "TIKI"));
		Assert.Null(SoundManager.PlayTaunt(true));
		Assert.True(SoundManager.PlayMenuScroll());
		Assert.True(SoundManager.PlayVoice("Select", false, 0, 0, "SPST"));
		Assert.True(SoundManager.PlayCombat(2));
		// Player sounds play at playerVol (0.7) and menu sounds at sfxVol (0.4), and the combat
		// whoosh gets a pitch between 0.9 and 1.1.
		Assert.Equal(0.7f, SoundManager.PlayTaunt(false, 0, "HUE").volume);
		Assert.Equal(0.4f, Playing(scroll).volume);
		Assert.Equal(0.7f, Playing(select).volume);
		Assert.InRange(Playing(whoosh).pitch, 0.9f, 1.1f);

		// Within 20 frames of the short clips ending, every audio source is gone.
		Engine.Step(20);
		Assert.Empty(Object.FindObjectsOfType<AudioSource>());
		Assert.Empty(Engine.Exceptions);
	}

	// The booted menu with a gallery viewer and a row of thumbnails (the first selected) that open it.
	MenuObjectGallery Gallery(params string[] items)
	{
		base.Boot();
		GameObject g = Make("Gallery", null, typeof(MenuObjectGallery));
		MenuObjectGallery gallery = g.GetComponent<MenuObjectGallery>();
		// Each helper adds a named child under the gallery with the components that part needs.
		SpriteRenderer Sprite(string name) => Child(g, name, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		LocalizedText Text(string name) => Child(g, name, typeof(TextMesh), typeof(MeshRenderer), typeof(LocalizedText)).GetComponent<LocalizedText>();
		gallery.mySprite = Sprite("Art");
		gallery.spriteBackground = Sprite("Backdrop");
		gallery.myVideo = Child(g, "Video", typeof(MeshRenderer), typeof(AudioSource)).GetComponent<MeshRenderer>();
		gallery.descriptionText = Text("Description").gameObject;
		gallery.myHue = Child(g, "Hue", typeof(MeshRenderer), typeof(SkeletonAnimation), typeof(AnimationSetter));
		gallery.myVal = Child(g, "Val", typeof(MeshRenderer), typeof(SkeletonAnimation), typeof(AnimationSetter));
		gallery.myVal.GetComponent<AnimationSetter>().female = true;
		gallery.characterName = Text("Name");
		gallery.gameName = new[] { Text("Game0"), Text("Game1"), Text("Game2") };
		gallery.characterBackgrounds = new[] { Sprite("Backing0"), Sprite("Backing1") };
		gallery.characterStates = new[] { Sprite("Manual"), Sprite("Costume"), Sprite("Animation") };
		gallery.zoomArrows = new[] { Sprite("Arrow") };
		MenuObject previous = null;
		foreach (string item in items)
		{
			MenuObject thumb = Make(item, go =>
			{
				MenuObject m = go.GetComponent<MenuObject>();
				(m.galleryItem, m.next, m.galleryZoom, m.selected) = (item, g, 1, previous == null);
				// Neighbouring thumbnails are linked both ways so left and right move along the
				// row.
				if (previous)
				{
					m.left = previous.gameObject;
					previous.right = go;
				}
			}, typeof(MenuObject)).GetComponent<MenuObject>();
			previous = thumb;
		}
		Engine.Step(10);
		return gallery;
	}

	static void Tap(KeyCode key, int frames = 2)
	{
		Engine.Press(key);
		Engine.Step(frames);
	}

	/// <summary>
	/// Looks a menu item up by object name, so names must be unique in the scene.
	/// </summary>
	static bool Selected(string name) => GameObject.Find(name).GetComponent<MenuObject>().selected;

	[Fact]
	public void GalleryOpensUnlockedArtZoomsPansSkipsLockedAndPlaysAnAnimatic()
	{
		Sprite art = new Sprite();
		Engine.Register("Gallery/Piece", art);
		GameObject film = new GameObject("Film");
		Engine.Register("Gallery/Animatics/BowhemothEnd", film);
		MenuObjectGallery gallery = Gallery("ART_Piece", "ART_Locked", "ANIM_BowhemothEnd");
		UnlockTracker.SetUnlocked("ANIM_BowhemothEnd");
		MusicManager.SetVolume(0.5f);
		Transform view = gallery.mySprite.transform;

		Tap(KeyCode.Z, 10);                             // locked: the thumbnail stays
		Assert.False(gallery.selected);
		UnlockTracker.SetUnlocked("ART_Piece");
		// Once unlocked, the art opens in the viewer at zoom 1, which is scale (0.5, 0.5, 1).
		Tap(KeyCode.Z, 10);
		Assert.True(gallery.selected && gallery.mySprite.enabled);
		Assert.Same(art, gallery.mySprite.sprite);
		Assert.Equal(new Vector3(0.5f, 0.5f, 1), view.localScale);

		Tap(KeyCode.Z);                                 // zoom in, pan, zoom out
		// Zooming doubles the scale and shows the pan arrows; five frames of holding right pan the
		// view to x = -1.
		Assert.Equal(new Vector3(1, 1, 2), view.localScale);
		Assert.True(gallery.zoomArrows[0].enabled);
		Engine.Hold(KeyCode.RightArrow);
		Engine.Step(5);
		Engine.Hold(KeyCode.RightArrow, false);
		Assert.Equal(-1f, view.localPosition.x, 3);
		Tap(KeyCode.Z);
		// Zooming out puts the view back at (0, 0, -6) and hides the arrows.
		Assert.Equal(new Vector3(0, 0, -6), view.localPosition);
		Assert.False(gallery.zoomArrows[0].enabled);
		Tap(KeyCode.Z);                                 // zoomed in, back to the row, the animatic opened there moves on
		Tap(KeyCode.C, 10);
		Tap(KeyCode.RightArrow, 10);
		Tap(KeyCode.RightArrow, 10);
		Tap(KeyCode.Z, 10);
		Assert.NotNull(GameObject.Find("Film(Clone)"));
		// With the animatic open, left moves to the art and destroys the animatic object.
		Tap(KeyCode.LeftArrow);
		Assert.True(gallery.mySprite.enabled);
		Assert.Null(GameObject.Find("Film(Clone)"));

		// From the art, right skips the locked thumbnail and goes to the animatic, which mutes the
		// music while it plays.
		Tap(KeyCode.RightArrow);                        // skips the locked one to the animatic
		Assert.False(gallery.mySprite.enabled);
		Assert.NotNull(GameObject.Find("Film(Clone)"));
		Assert.Equal(0, MusicManager.GetVolume());
		// 215 frames later the animatic has ended, the volume is back to 0.5 and the selection is
		// on its thumbnail with the viewer closed.
		Engine.Step(215);
		Assert.Null(GameObject.Find("Film(Clone)"));
		Assert.Equal(0.5f, MusicManager.GetVolume());
		Assert.True(Selected("ANIM_BowhemothEnd"));
		Assert.False(gallery.selected);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void GalleryCostumePreviewCyclesGenderNineColoursAndAnimationsThenGoesBack()
	{
		MenuObjectGallery gallery = Gallery("CHAR_SUIT");
		Color[] palette = new Color[9];
		for (int i = 0; i < palette.Length; i++)
		{
			palette[i] = new Color(i / 10f, 0, 0, 1);
		}
		// The costumes are replaced after the gallery has booted and before the preview opens: a
		// male and a female skeleton with the same nine-colour palette.
		GameManager.instance.GetComponent<CostumesManager>().costumes = new[] {
			new Costume { name = "Suit", code = "SUIT", palette = palette },
			new Costume { femaleSkeleton = true, name = "Suit", code = "SUIT", palette = palette }
		};
		UnlockTracker.SetUnlocked("CHAR_SUIT");
		Tap(KeyCode.Z, 10);
		Assert.True(gallery.myHue.GetComponent<MeshRenderer>().enabled && gallery.characterStates[0].enabled);

		// The top row switches gender, so the Val skeleton shows and the Hue one hides.
		Tap(KeyCode.RightArrow);                        // gender
		Assert.True(gallery.myVal.GetComponent<MeshRenderer>().enabled);
		Assert.False(gallery.myHue.GetComponent<MeshRenderer>().enabled);
		// Left from colour 0 wraps to the ninth colour (index 8), and two rights from there give
		// index 1.
		Tap(KeyCode.DownArrow);                         // colour: back from the first wraps to the ninth
		Tap(KeyCode.LeftArrow);
		Assert.Equal(palette[8], gallery.characterBackgrounds[0].color);
		Assert.Equal(palette[8].r, gallery.myVal.GetComponent<SkeletonAnimation>().skeleton.R);
		Tap(KeyCode.RightArrow);
		Tap(KeyCode.RightArrow);
		Assert.Equal(palette[1], gallery.characterBackgrounds[0].color);
		// The third row steps through animations 0, 1 and 21, and left goes back to 1.
		Tap(KeyCode.DownArrow);                         // animation: idle, run, dance
		AnimationSetter setter = gallery.myVal.GetComponent<AnimationSetter>();
		Tap(KeyCode.RightArrow);
		Assert.Equal(1, setter.currentAnimation);
		Tap(KeyCode.RightArrow);
		Assert.Equal(21, setter.currentAnimation);
		Tap(KeyCode.LeftArrow);
		Assert.Equal(1, setter.currentAnimation);

		// C leaves the preview, reselects the thumbnail and hides the skeleton.
		Tap(KeyCode.C, 10);
		Assert.True(Selected("CHAR_SUIT"));
		Assert.False(gallery.myVal.GetComponent<MeshRenderer>().enabled);
		Assert.Empty(Engine.Exceptions);
	}
}
