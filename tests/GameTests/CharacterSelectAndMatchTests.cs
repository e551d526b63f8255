using System.Linq;
using UnityEngine;
using Xunit;

public class CharacterSelectAndMatchTests : GameTest
{
	CostumesManager cm;

	// The boot with a save's unlocks, in PUN's offline room, its two generic looks swapped before they start for ten costumes: the
	// generic hue/val twins (0, 1), a locked and an unlocked character (2, 3), a locked and an unlocked
	// generic hue look (4, 5), and four more locked characters (6..9).
	public CharacterSelectAndMatchTests()
	{
		SaveManager.saveFile = new SaveFile();
		SaveManager.saveFile.unlocks = new[] { "CHAR_DEFAULT", "CHAR_SAT", "CHAR_CAP", "MUS_MainLoop", "MUS_MainChill", "MUS_IslandGroove" };
		SaveManager.FileSave();
		BootScene.Setup();
		Color[] palette = Enumerable.Range(0, 10).Select(i => new Color(i / 10f, 0, 1, 1)).ToArray();
		cm = GameManager.instance.GetComponent<CostumesManager>();
		cm.costumes = new[] {
			new Costume { code = "DEFAULT", name = "hue", palette = palette },
			new Costume { code = "DEFAULT", name = "val", femaleSkeleton = true, palette = palette },
			new Costume { code = "LCK", name = "locked", character = true, palette = palette },
			new Costume { code = "SAT", name = "space queen satura", character = true, femaleSkeleton = true, palette = palette },
			new Costume { code = "HAT", name = "hat", palette = palette },
			new Costume { code = "CAP", name = "cap", palette = palette },
		}.Concat(Enumerable.Range(0, 4).Select(i => new Costume { code = "GANG" + i, name = "gang", character = true, palette = palette })).ToArray();
		Boot();
		gm.transition = TransitionPrefab();
	}

	// As the menu item leading to character select sets them (MenuObjectRunbow.StartApproved).
	void LoadCharacterSelect()
	{
		gm.setMinPlayers(2);
		gm.setMaxPlayers(9);
		Engine.SceneLoading = (index, name) => { if (index == 3) CharacterSelectScene(); };
		Engine.LoadNow(3);
		Engine.Step(2);
	}

	static void Tap(KeyCode key, int frames = 3)
	{
		Engine.Press(key);
		Engine.Step(frames);
	}

	[Fact]
	public void SlotJoinsPicksColourCharacterCostumeReadiesAndLeaves()
	{
		LoadCharacterSelect();
		Assert.True(cm.Initialized());
		CharacterSelect slot = slots[0];

		Tap(KeyCode.Z);
		Assert.Equal(CharacterSelectStates.characterSelect, slot.state);
		Assert.Equal(0, cm.GetColorNum(0));

		// One colour per player: slot 1 joins asking for colour 0 too and gets 1; slot 0 steps
		// right from 0 past the taken 1 to 2.
		Tap(KeyCode.Joystick1Button0);
		Assert.Equal(1, slots[1].currentColour);
		Tap(KeyCode.DownArrow);
		Tap(KeyCode.RightArrow);
		Assert.Equal(2, slot.currentColour);
		Assert.Equal(2, cm.GetColorNum(0));
		Assert.Equal("yellow hue", slot.nameText.GetComponent<LocalizedText>().text);

		// Character row: right swaps hue for val, right again skips the locked character.
		Tap(KeyCode.UpArrow);
		Tap(KeyCode.RightArrow);
		Assert.Equal(1, slot.currentCostume);
		Tap(KeyCode.RightArrow);
		Assert.Equal(3, slot.currentCostume);
		Assert.Equal("satura", slot.nameText.GetComponent<LocalizedText>().text);

		// Next readies with the character's appearance; back steps back, back again leaves.
		Engine.Step(25);
		Tap(KeyCode.Z);
		Assert.Equal(CharacterSelectStates.ready, slot.state);
		Assert.Equal("SAT", cm.GetCharacterCode(0));
		Assert.True(cm.GetReadyPlayers(0));
		Tap(KeyCode.C);
		Assert.Equal(CharacterSelectStates.characterSelect, slot.state);
		Assert.False(cm.GetReadyPlayers(0));
		Tap(KeyCode.C);
		Assert.Equal(CharacterSelectStates.inactive, slot.state);
		Assert.Equal(-1, slot.currentColour);

		// A request for the tenth colour on slot 1's generic look is answered with a colour it may hold.
		cm.RequestColor(9, 0, 1, false, false);
		Engine.Step(2);
		Assert.InRange(slots[1].currentColour, 0, 8);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PlayListPicksUnlockedLevelsByDifficultyCappingRepeatsThenVictory()
	{
		// Easy runs are 10 and 11; 11 is a space level, locked offline without the DLC, so every
		// round is 10 and the repeat cap lets it repeat instead of searching forever.
		gm.lockedLevelsSpace = new[] { 11 };
		gm.levelDifficulty = LevelDifficulty.easy;
		MenuObjectSettings.difficulty = LevelDifficulty.easy;
		gm.limitRepeatedLevels = true;
		gm.GeneratePlayList(new[] { -1, -1, -1 });
		Assert.Equal(new[] { 3, 10, 10, 10, 20 }, gm.playList);

		// With both unlocked, five rounds alternate without a repeat in a row.
		gm.lockedLevelsSpace = null;
		gm.GeneratePlayList(new[] { -1, -1, -1, -1, -1 });
		Assert.All(gm.playList.Skip(1).Take(5), level => Assert.InRange(level, 10, 11));
		for (int i = 2; i < 6; i++)
		{
			Assert.NotEqual(gm.playList[i - 1], gm.playList[i]);
		}
		Assert.Equal(new[] { 3, gm.playList[1], gm.playList[2] }, new[] { gm.GetNextLevel(), gm.GetNextLevel(), gm.GetNextLevel() });
	}

	[Fact]
	public void StartsWhenEnoughJoinedPlayersAreReady()
	{
		LoadCharacterSelect();
		MenuObject notEnough = GameObject.Find("NotEnoughPlayers").GetComponent<MenuObject>();

		// One ready player of the two needed: the not-enough item shows, start does not.
		Tap(KeyCode.Z);
		Engine.Step(25);
		Tap(KeyCode.Z);
		Assert.True(notEnough.selected);
		Assert.False(readyOffline.selected);

		// A second player joins and readies: start is offered; Next asks CostumesManager, which approves.
		Tap(KeyCode.Joystick1Button0);
		Engine.Step(25);
		Tap(KeyCode.Joystick1Button0);
		Assert.True(readyOffline.selected);
		Engine.Step(10);
		Tap(KeyCode.Z);
		Assert.Equal(3, gm.playList[0]);
		Assert.Equal(20, gm.playList[3]);
		Assert.NotNull(LevelTransition.instance);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void HoldingBackPastSecondsForBackLeavesForTheMenu()
	{
		LoadCharacterSelect();
		Engine.Hold(KeyCode.C);
		Engine.Step(40);
		Assert.Null(LevelTransition.instance);
		Engine.Step(20);
		Assert.Equal(new[] { 2 }, gm.playList);
		Assert.Equal(2, LevelTransition.instance.nextLevel);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DifficultyItemStepsShowsAndAppliesWithItsRoundsPlayList()
	{
		gm.gameMode = 2;   // king of the hill: 5 rounds of random king levels
		MenuObjectSettings item = Make("Difficulty", g =>
		{
			MenuObjectSettings m = g.GetComponent<MenuObjectSettings>();
			m.setThis = MenuObjectSettings.Settings.difficulty;
			m.selected = m.activateWithMenuNext = true;
		}, typeof(MeshRenderer), typeof(PhotonView), typeof(MenuObjectSettings)).GetComponent<MenuObjectSettings>();
		LocalizedText shown = Make("DifficultyText", g => g.GetComponent<SettingsVisibility>().getInfoFrom = Settings.difficulty,
			typeof(MeshRenderer), typeof(TextMesh), typeof(LocalizedText), typeof(SettingsVisibility)).GetComponent<LocalizedText>();
		Engine.Step(10);
		Assert.Equal(LevelDifficulty.fullRandom, MenuObjectSettings.difficulty);

		Engine.Hold(KeyCode.RightArrow);
		Engine.Step(8);
		Engine.Hold(KeyCode.RightArrow, false);
		Engine.Step(2);
		Assert.Equal(LevelDifficulty.easy, MenuObjectSettings.difficulty);
		Assert.Equal("easy", shown.text);
		Engine.Step(30);
		Tap(KeyCode.Z);
		Assert.Equal(LevelDifficulty.easy, gm.levelDifficulty);
		Assert.Equal(new[] { -2, -2, -2, -2, -2 }, MenuObjectSettings.playList);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PaletteItemStepsAndTheSettingsScreensSwatchesShowAndApplyTheChosenPalette()
	{
		Engine.LoadNow(gm.gameSettingsNumber);
		Item<MenuObjectSettings>("Palette", m => { m.setThis = MenuObjectSettings.Settings.palette; m.selected = true; });
		SpriteRenderer[] swatches = Enumerable.Range(0, 8).Select(i => Make("Swatch" + i, null, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>()).ToArray();
		Make("Swatches", g => { SettingsVisibility v = g.GetComponent<SettingsVisibility>(); v.getInfoFrom = Settings.palette; v.paletteSprites1 = swatches[..4]; v.paletteSprites2 = swatches[4..]; },
			typeof(SettingsVisibility));
		Engine.Step(10);
		Tap(KeyCode.RightArrow, 10);
		Assert.Equal(ColourPalette.original, MenuObjectSettings.palette);
		Color[] original = gm.colourPalettes[(int)ColourPalette.original].colours;
		Assert.NotEqual(original, gm.colorSet);
		Assert.Equal(original.Concat(original), swatches.Select(s => s.color));
		Engine.Step(30);
		Tap(KeyCode.Z);
		Assert.Equal(original, gm.colorSet);
		Assert.Empty(Engine.Exceptions);
	}

	static T Item<T>(string name, System.Action<T> setup) where T : MenuObject =>
		Make(name, g => { T m = g.GetComponent<T>(); m.activateWithMenuNext = true; setup?.Invoke(m); },
			typeof(MeshRenderer), typeof(PhotonView), typeof(T)).GetComponent<T>();

	[Fact]
	public void ModeItemsJumpToTheStoreWithoutTheirDlcOrSetTheModeAndTransition()
	{
		// On a new save, the adventure item leads to the adventure's intro.
		MenuObjectRunbow adventure = Item<MenuObjectRunbow>("Adventure", m => { m.selected = true; m.playList = new[] { -16 }; });
		Engine.Step(10);
		Tap(KeyCode.Z);
		Assert.Equal("AdventureStartAnim", BootScene.Scenes[LevelTransition.instance.nextLevel]);
		Object.Destroy(LevelTransition.instance.transform.root.gameObject);
		Object.Destroy(adventure.gameObject);
		InputParser.pause = false;   // as the transition's end does

		// The space adventure item, unowned offline, jumps to the store button instead.
		MenuObject store = Item<MenuObject>("Store", null);
		Item<MenuObjectRunbow>("Space", m => { m.selected = true; m.gameMode = -1; m.needDlc = DownloadableContent.spaceAdventure; m.eShopButton = store; m.playList = new[] { -16 }; });
		Engine.Step(10);
		Tap(KeyCode.Z);
		Assert.True(store.selected);
		Assert.False(gm.spaceAdventure);

		// Arena leads to the game settings scene (code -11) through a transition.
		store.selected = false;
		Item<MenuObjectRunbow>("Arena", m => { m.selected = true; m.gameMode = 3; m.playList = new[] { -11 }; });
		Engine.Step(10);
		Tap(KeyCode.Z);
		Assert.Equal(3, gm.gameMode);
		Assert.Equal(6, LevelTransition.instance.nextLevel);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ColourMasterSlotStartsReadyAndCostumeRowSkipsLockedLooks()
	{
		// Mode 4: slot 0 (the colour master's pad) starts ready with colour 9 and cannot back out.
		gm.gameMode = 4;
		LoadCharacterSelect();
		Assert.Equal(CharacterSelectStates.ready, slots[0].state);
		Assert.Equal(9, cm.GetColorNum(0));
		Assert.True(cm.GetReadyPlayers(0));
		Assert.Equal("colourmaster is ready", slots[0].readySign.GetComponent<LocalizedText>().text);
		Tap(KeyCode.C);
		Assert.Equal(CharacterSelectStates.ready, slots[0].state);

		// Slot 1 (joystick 1, d-pad buttons 10..13) goes down to the costume row: right skips the
		// other skeleton, the characters and the locked hat to the cap, then wraps; left goes back.
		CharacterSelect slot = slots[1];
		Tap(KeyCode.Joystick1Button0);
		Engine.Step(25);
		Tap(KeyCode.Joystick1Button11);
		Tap(KeyCode.Joystick1Button11);
		Assert.Equal(CharacterSelectStates.costumeSelect, slot.state);
		Tap(KeyCode.Joystick1Button13);
		Assert.Equal(5, slot.currentCostume);
		Tap(KeyCode.Joystick1Button13);
		Assert.Equal(0, slot.currentCostume);
		Tap(KeyCode.Joystick1Button12);
		Assert.Equal(5, slot.currentCostume);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void GangAchievementWhenNinePlayersPlayedInNineDifferentCostumes()
	{
		gm.GetComponent<PlayerSpawner>().playerObject = SpawnedPlayer(0, Vector3.zero, go => Engine.Register(null, go)).gameObject;
		Engine.Step();

		// Nine players ready in nine costume codes, as their slots' Next sends them.
		string[] codes = { "DEFAULT", "LCK", "SAT", "HAT", "CAP", "GANG0", "GANG1", "GANG2", "GANG3" };
		for (int i = 0; i < 9; i++)
		{
			cm.SetAppearance(i, codes[i], i == 2);
			cm.SetReadyPlayers(i, true);
		}
		Engine.SceneLoading = (index, name) => { for (int i = 0; i < 9; i++) Spawnpoint(i * 2, 0); };

		// The first level spawns and records the nine; the next level finds them recorded.
		Engine.LoadNow(10);
		Engine.Step();
		Assert.Equal(9, GameObject.FindGameObjectsWithTag("Player").Length);
		Assert.False(AchievementTracker.GetAchievement("gang"));
		Engine.LoadNow(11);
		Engine.Step();
		Assert.True(AchievementTracker.GetAchievement("gang"));
		Assert.Empty(Engine.Exceptions);
	}
}
