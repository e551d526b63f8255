/*
 * Checks saving, options and language changes across simulated restarts. Restart resets the
 * engine, runs an optional hook, gives SaveManager an empty SaveFile, runs FreshProcess and
 * BootScene.Setup, gives the game manager one font of each kind and lets the boot run. A fact
 * writes progress or changes a setting, steps so the save can happen, then calls Restart and
 * checks what the new boot read back. Words builds XML dictionaries and registers them under
 * Localization paths, and Item and Tap build settings menu items and press keys on them.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SaveAndOptionsTests : GameTest
{
	// A restart: a fresh engine and save in memory, the trackers' once-a-run flags cleared, then the boot
	// (its game manager with one font and its Japanese match, as the scene has them).
	static void Restart(Action beforeBoot = null)
	{
		Engine.Reset();
		// The hook runs after Engine.Reset and before the boot, so the dictionaries and sprites it
		// registers are in place when the boot looks for them.
		beforeBoot?.Invoke();
		SaveManager.saveFile = new SaveFile();
		FreshProcess();
		BootScene.Setup();
		GameManager gm = GameManager.instance;
		// One font, material and texture of each kind, so the language fact can check that index 0
		// of the matching list is used.
		gm.fonts = new[] { new Font() };
		gm.jpFonts = new[] { new Font() };
		gm.fontMaterials = new Texture[] { new Texture2D(1, 1) };
		gm.jpFontMaterials = new Texture[] { new Texture2D(1, 1) };
		// Lets the boot run 150 frames before the fact goes on.
		Engine.Step(150);
	}

	[Fact]
	public void ProgressIsSavedAtOnceOrWhenAbleAndBackAfterARestart()
	{
		Restart();
		SaveManager.SaveBool("AdventureStartAnimSeen", true);
		Engine.Step();
		// The save reaches the file in dataPath within one frame of SaveBool.
		Assert.Contains("AdventureStartAnimSeen", File.ReadAllText(Path.Combine(dataPath, SaveManager.fileName)));

		StatTracker.ModStat("numJump", 3);
		AchievementTracker.CompleteAchievement("gnvt");
		// A stat change plus a completed achievement raises prioritySave, and the next frame
		// writes the save and clears the flag.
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
		// After the restart, only what was saved comes back: the achievement that was completed is
		// set and one that never was stays false.
		Assert.False(AchievementTracker.GetAchievement("animatic1"));
		Assert.True(AchievementTracker.GetAchievement("gnvt"));
		Assert.Equal(3, StatTracker.GetStat("numJump"));   // Steam kept it for the user
		Assert.True(Steamworks.SteamUserStats.GetAchievement("gnvt", out bool achieved) && achieved);
	}

	[Fact]
	public void DeleteSaveDataItemWipesTheSaveForGood()
	{
		Restart();
		SaveManager.SaveBool("AdventureStartAnimSeen", true);
		SaveManager.saveFile.adventureFirstTime = false;
		UnlockTracker.SetUnlocked("POSTER_TEST");
		// Stats are saved at once so the delete is tested against a save that already holds them.
		StatTracker.SaveStats(true);
		Engine.Step();

		GameObject next = Make("Back", null, typeof(MenuObject));
		// A selected delete item whose next is "Back": pressing Return wipes the save and moves
		// the selection to next.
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
		// After the restart, the wipe still holds and adventureFirstTime is true again.
		Assert.True(SaveManager.saveFile.adventureFirstTime);
		Assert.False(UnlockTracker.GetUnlocked("POSTER_TEST"));
	}

	// A word list under its Resources path; each entry is original, English, French, Japanese.
	static void Words(string list, params string[] entries)
	{
		// Entries are read in fours, so their count must be a multiple of four; one call like
		// ("zero", "zero", "zéro", "ゼロ") yields a single text element with original "zero".
		string xml = "<textCollection><texts>";
		for (int i = 0; i < entries.Length; i += 4)
			xml += $"<text original=\"{entries[i]}\"><English>{entries[i + 1]}</English><French>{entries[i + 2]}</French><Japanese>{entries[i + 3]}</Japanese></text>";
		// The XML is registered as a TextAsset under "Localization/" plus the list name, for the
		// boot to load.
		Engine.Register("Localization/" + list, new TextAsset(xml + "</texts></textCollection>"));
	}

	[Fact]
	public void ChangingLanguageRewritesTextsFontsAndImages()
	{
		Sprite logo = new Sprite(), logoJa = new Sprite();
		Restart(() =>
		{
			Words("DictionaryZ", "zero", "zero", "zéro", "ゼロ");
			Words("DictionaryH", "hello", "hello", "bon%%jour", "こんにちは");
			Words("DictionaryT", "TWO", "two", "deux", "に");
			Words("CheersDictionary", "Bravo, @@@!", "Bravo, @@@!", "Bravo, @@@ !", "@@@ ブラボー!");
			Words("JeersDictionary", "boo", "boo", "hou", "ブー");
			Engine.Register("Sprites/Logo", logo);
			Engine.Register("Sprites/Logo_JA", logoJa);
		});
		GameManager gm = GameManager.instance;
		GameObject label = Make("Label", go => { go.GetComponent<TextMesh>().font = gm.fonts[0]; go.GetComponent<LocalizedText>().text = "zero"; },
			typeof(TextMesh), typeof(MeshRenderer), typeof(LocalizedText));
		// keyName makes the text show the key's display name, so KeypadMultiply reads "Keypad*".
		GameObject key = Make("Key", go => { go.GetComponent<LocalizedText>().keyName = true; go.GetComponent<LocalizedText>().text = KeyCode.KeypadMultiply.ToString(); },
			typeof(TextMesh), typeof(LocalizedText));
		GameObject image = Make("Logo", go => go.GetComponent<LocalizedImage>().spriteName = "Logo", typeof(SpriteRenderer), typeof(LocalizedImage));
		Engine.Step();
		Assert.Equal("zero", label.GetComponent<TextMesh>().text);
		Assert.Equal("Keypad*", key.GetComponent<TextMesh>().text);
		Assert.Same(logo, image.GetComponent<SpriteRenderer>().sprite);

		// Switching to Japanese rewrites the text and also swaps in the Japanese font, its
		// material texture and the _JA sprite.
		LocalizationDictionary.ChangeLanguage(Language.Japanese);
		Assert.Equal("ゼロ", label.GetComponent<TextMesh>().text);
		Assert.Same(gm.jpFonts[0], label.GetComponent<TextMesh>().font);
		Assert.Same(gm.jpFontMaterials[0], label.GetComponent<MeshRenderer>().material.GetTexture("_MainTex"));
		Assert.Same(logoJa, image.GetComponent<SpriteRenderer>().sprite);

		LocalizationDictionary.ChangeLanguage(Language.French);
		// insertNameHere holds a dictionary key, so the cheer's "@@@" becomes that key's French
		// word, "deux".
		LocalizationDictionary.insertNameHere = "TWO";
		Assert.Equal("zéro", label.GetComponent<TextMesh>().text);
		Assert.Same(gm.fonts[0], label.GetComponent<TextMesh>().font);
		// "%%" in a translation becomes a line break.
		Assert.Equal("bon\njour", LocalizationDictionary.Translate("hello"));
		Assert.Equal("Bravo, deux !", LocalizationDictionary.PrepareCheer());
		Assert.Equal("hou", LocalizationDictionary.PrepareJeer());
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// A settings item for one setting whose down link goes to the given item, so several of them
	/// chain into a menu column.
	/// </summary>
	static MenuObjectSettings Item(MenuObjectSettings.Settings setting, GameObject down = null) =>
		Make(setting.ToString(), go => { go.GetComponent<MenuObjectSettings>().setThis = setting; go.GetComponent<MenuObjectSettings>().down = down; },
			typeof(PhotonView), typeof(MenuObjectSettings)).GetComponent<MenuObjectSettings>();

	/// <summary>
	/// Each press is followed by 15 frames so the menu can act on it and accept the next key.
	/// </summary>
	static void Tap(KeyCode key)
	{
		Engine.Press(key);
		Engine.Step(15);
	}

	[Fact]
	public void PlayerOptionsChangeShowApplyAndStaySaved()
	{
		Restart();
		LocalizationDictionary.ChangeLanguage(Language.English);
		MenuObjectSettings.fun = FunTypes.enabled;
		MenuObjectSettings.musicVolume = 1f;
		MenuObjectSettings volume = Item(MenuObjectSettings.Settings.musicVol);
		MenuObjectSettings fun = Item(MenuObjectSettings.Settings.fun, volume.gameObject);
		// The language item starts selected and its down chain runs to fun and then to volume, the
		// order the taps follow.
		Item(MenuObjectSettings.Settings.language, fun.gameObject).selected = true;
		GameObject label = Make("Language", go => go.GetComponent<SettingsVisibility>().getInfoFrom = Settings.language,
			typeof(TextMesh), typeof(LocalizedText), typeof(SettingsVisibility));
		GameObject slider = Make("Slider", go => go.GetComponent<SettingsVisibility>().sliderXAtOne = 10, typeof(SettingsVisibility));
		slider.GetComponent<SettingsVisibility>().getInfoFrom = Settings.musicVol;
		Engine.Step(10);

		// Right on language, down, right on fun, down, left on volume: the language becomes
		// French, fun becomes kawaii and music volume falls from 1 to 0.9.
		Tap(KeyCode.RightArrow);
		Tap(KeyCode.DownArrow);
		Tap(KeyCode.RightArrow);
		Tap(KeyCode.DownArrow);
		Tap(KeyCode.LeftArrow);
		Assert.Equal(Language.French, LocalizationDictionary.language);
		Assert.Equal("French", label.GetComponent<TextMesh>().text);
		Assert.Equal(FunTypes.kawaii, MenuObjectSettings.fun);
		Assert.Equal(0.9f, MusicManager.GetVolume(), 3);
		// The slider's x is volume times sliderXAtOne: 0.9 × 10 = 9.
		Assert.Equal(9f, slider.transform.localPosition.x, 3);

		// Resetting fun in memory first proves that the kawaii seen after the restart came from
		// the save.
		MenuObjectSettings.fun = FunTypes.enabled;
		Restart();
		Assert.Empty(Engine.Exceptions);
		Assert.Equal(Language.French, LocalizationDictionary.language);
		Assert.Equal(FunTypes.kawaii, MenuObjectSettings.fun);
		Assert.Equal(0.9f, MusicManager.GetVolume(), 3);
	}

	[Fact]
	public void VideoOptionsChangePendingValuesThenApplyOrRestore()
	{
		Restart();
		MenuObjectSettings quality = Item(MenuObjectSettings.Settings.quality);
		MenuObjectSettings fullscreen = Item(MenuObjectSettings.Settings.fullscreen, quality.gameObject);
		MenuObjectSettings vsync = Item(MenuObjectSettings.Settings.vsync, fullscreen.gameObject);
		// The column runs resolution, vsync, fullscreen, quality; quality applies the pending
		// values and goes back to resolution, while resolution restores the values last applied.
		MenuObjectSettings resolution = Item(MenuObjectSettings.Settings.resolution, vsync.gameObject);
		resolution.selected = true;
		resolution.restoreQualitySettings = true;
		resolution.next = vsync.gameObject;
		quality.applyQualitySettings = true;
		quality.next = resolution.gameObject;
		GameObject label = Make("Resolution", go => go.GetComponent<SettingsVisibility>().getInfoFrom = Settings.resolution,
			typeof(TextMesh), typeof(LocalizedText), typeof(SettingsVisibility));
		Engine.Step(10);

		// Left on resolution, right on vsync, right on fullscreen, left on quality: the labels
		// change, but the screen keeps 1920 until the values are applied.
		foreach (KeyCode key in new[] { KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.LeftArrow })
			Tap(key);
		Assert.Equal("1680 x 1050", label.GetComponent<TextMesh>().text);
		Assert.Equal("off", QualityControl.GetVSyncString());
		Assert.Equal("off", QualityControl.GetFullscreenString());
		Assert.Equal("Medium", QualityControl.GetQuality());
		Assert.Equal(1920, Screen.width);

		// Return on quality applies every pending value at once and returns the selection to
		// resolution.
		Tap(KeyCode.Return);
		Assert.True(resolution.selected);
		Assert.Equal(1680, Screen.width);
		Assert.False(Screen.fullScreen);
		Assert.Equal(0, QualitySettings.vSyncCount);
		Assert.Equal(2, QualitySettings.GetQualityLevel());

		// A new pending resolution of 1600 x 900 is dropped by Return on resolution, which brings
		// back the applied 1680 x 1050.
		Tap(KeyCode.LeftArrow);
		Assert.Equal("1600 x 900", label.GetComponent<TextMesh>().text);
		Tap(KeyCode.Return);
		Assert.Equal("1680 x 1050", label.GetComponent<TextMesh>().text);
		Assert.Equal(1680, Screen.width);

		Restart();   // the engine starts with the last size and mode
		Assert.Equal(1050, Screen.height);
		Assert.False(Screen.fullScreen);
		Assert.Empty(Engine.Exceptions);
	}
}
