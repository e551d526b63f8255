/*
 * Keeps the menu's settings in static fields shared by every instance and lets each instance edit
 * the one setting chosen by setThis. Left and Right cycle the value with wraparound, and Up and
 * Down do the same for music2. The match settings (difficulty, rounds, music, powerups, palette)
 * are then sent to other clients through the UpdateSettings RPC, while language, fun and the
 * volumes are saved at once by SaveSettings. Activate pushes the match settings into GameManager,
 * and on the difficulty item it builds the static playList that MenuObjectRunbow reads when
 * useGameSettings is set.
 */
using System;
using UnityEngine;

public partial class MenuObjectSettings : MenuObject
{
	/// <summary>
	/// Mode gameModes.RunTeam gets defaultDifficultyCM (easy), and mode 2 always gets 5 rounds;
	/// other modes take the instance defaults. Every instance that starts overwrites the shared
	/// values, so the last one to start wins.
	/// </summary>
	protected override void AtStart()
	{
		MenuObjectSettings.difficulty = ((GameManager.instance.gameMode != (int)gameModes.RunTeam) ? this.defaultDifficulty : this.defaultDifficultyCM);
		MenuObjectSettings.rounds = ((GameManager.instance.gameMode != 2) ? this.defaultRounds : 5);
		MenuObjectSettings.music = this.defaultMusic;
		MenuObjectSettings.powerups = this.defaultPowerups;
		MenuObjectSettings.palette = this.defaultPalette;
	}

	protected override void Activate()
	{
		// A preview item toggles between playing the selected song and stopping it, clears the
		// base activated flag and leaves GameManager alone.
		if (this.justPlaySomeMusic)
		{
			this.activated = false;
			if (this.alreadyPlayingTheSong)
			{
				MusicManager.Stop();
			}
			else
			{
				MusicManager.Play(MenuObjectSettings.music.ToString(), true, 0f, false);
			}
			this.alreadyPlayingTheSong = !this.alreadyPlayingTheSong;
		}
		else
		{
			// Reset restores the AtStart values and tells the other clients, then returns without
			// applying them to GameManager or rebuilding playList.
			if (this.backToDefault)
			{
				MenuObjectSettings.difficulty = ((GameManager.instance.gameMode != (int)gameModes.RunTeam) ? this.defaultDifficulty : this.defaultDifficultyCM);
				MenuObjectSettings.rounds = ((GameManager.instance.gameMode != 2) ? this.defaultRounds : 5);
				MenuObjectSettings.music = this.defaultMusic;
				MenuObjectSettings.powerups = this.defaultPowerups;
				MenuObjectSettings.palette = this.defaultPalette;
				PhotonView.Get(this).RPC("UpdateSettings", PhotonTargets.Others, new object[]
				{
					(int)MenuObjectSettings.difficulty,
					MenuObjectSettings.rounds,
					(int)MenuObjectSettings.music,
					(int)MenuObjectSettings.powerups,
					(int)MenuObjectSettings.palette
				});
				return;
			}
			else
			{
				// Every other activation sends the current match settings to the other clients
				// before applying them locally.
				PhotonView.Get(this).RPC("UpdateSettings", PhotonTargets.Others, new object[]
				{
					(int)MenuObjectSettings.difficulty,
					MenuObjectSettings.rounds,
					(int)MenuObjectSettings.music,
					(int)MenuObjectSettings.powerups,
					(int)MenuObjectSettings.palette
				});
			}
			this.gameManager.currentMusic = MenuObjectSettings.music.ToString();
			this.gameManager.levelDifficulty = MenuObjectSettings.difficulty;
			this.gameManager.powerupPackage = MenuObjectSettings.powerups;
			// Shuffle sets shufflePalettes and keeps the current palette; any other value turns
			// shuffling off and applies that palette.
			if (MenuObjectSettings.palette == ColourPalette.shuffle)
			{
				this.gameManager.shufflePalettes = true;
			}
			else
			{
				this.gameManager.shufflePalettes = false;
				this.gameManager.SetPalette(MenuObjectSettings.palette);
			}
			// Only the difficulty item builds the playlist: rounds copies of the current mode's
			// marker from randomLevelByMode. Mode 2 with 10 rounds gives ten -2 entries. The
			// chained item is activated only in this case.
			if (this.setThis == MenuObjectSettings.Settings.difficulty)
			{
				MenuObjectSettings.playList = new int[MenuObjectSettings.rounds];
				for (int i = 0; i < MenuObjectSettings.rounds; i++)
				{
					MenuObjectSettings.playList[i] = this.randomLevelByMode[this.gameManager.gameMode];
				}
				if (this.activateAfterMe)
				{
					this.activateAfterMe.ActivateByForce();
				}
			}
		}
	}

	protected override void Left()
	{
		bool updateOthers = false;
		switch (this.setThis)
		{
		// The cycle treats fullRandom as first and value Length-1 as last, which matches the enum
		// only while its members run from fullRandom without gaps. Songs, powerups, languages and
		// fun types below follow the same rule.
		case MenuObjectSettings.Settings.difficulty:
			if (MenuObjectSettings.difficulty != LevelDifficulty.fullRandom)
			{
				MenuObjectSettings.difficulty--;
			}
			else
			{
				MenuObjectSettings.difficulty = (LevelDifficulty)(Enum.GetValues(typeof(LevelDifficulty)).Length - 1);
			}
			updateOthers = true;
			break;
		// Rounds move in steps of 5 over 5 to 100, the range UpdateSettings accepts: 10 goes to 5,
		// then wraps to 100.
		case MenuObjectSettings.Settings.rounds:
			if (MenuObjectSettings.rounds > 5)
			{
				MenuObjectSettings.rounds -= 5;
			}
			else
			{
				MenuObjectSettings.rounds = 100;
			}
			updateOthers = true;
			break;
		case MenuObjectSettings.Settings.music:
			// The do-while always moves at least once and keeps going past every song whose MUS_
			// key is not unlocked, so a locked song is never left selected.
			do
			{
				if (MenuObjectSettings.music != LevelSongs.MainMenuLoop)
				{
					MenuObjectSettings.music--;
				}
				else
				{
					MenuObjectSettings.music = (LevelSongs)(Enum.GetValues(typeof(LevelSongs)).Length - 1);
				}
			}
			while (!UnlockTracker.GetUnlocked("MUS_" + MenuObjectSettings.music.ToString()));
			// A preview item does not broadcast; clearing alreadyPlayingTheSong makes its next
			// Activate play the new song rather than stop.
			if (!this.justPlaySomeMusic)
			{
				updateOthers = true;
			}
			else
			{
				this.alreadyPlayingTheSong = false;
			}
			break;
		case MenuObjectSettings.Settings.powerups:
			if (MenuObjectSettings.powerups != PowerupPackageTypes.allPowerups)
			{
				MenuObjectSettings.powerups--;
			}
			else
			{
				MenuObjectSettings.powerups = (PowerupPackageTypes)(Enum.GetValues(typeof(PowerupPackageTypes)).Length - 1);
			}
			updateOthers = true;
			break;
		case MenuObjectSettings.Settings.palette:
			// Standard, shuffle, space and nightmare are stepped in this fixed order, and other
			// palettes by enum value. Offline without the space adventure DLC, space is skipped in
			// the direction of travel: Left lands on nightmare, Right on shuffle.
			if (MenuObjectSettings.palette == ColourPalette.standard)
			{
				MenuObjectSettings.palette = ColourPalette.shuffle;
			}
			else if (MenuObjectSettings.palette == ColourPalette.shuffle)
			{
				MenuObjectSettings.palette = ColourPalette.space;
			}
			else if (MenuObjectSettings.palette == ColourPalette.space)
			{
				MenuObjectSettings.palette = ColourPalette.nightmare;
			}
			else
			{
				MenuObjectSettings.palette--;
			}
			if (MenuObjectSettings.palette == ColourPalette.space && !NetworkManager.instance && !UnlockTracker.dlcs.Contains(DownloadableContent.spaceAdventure))
			{
				MenuObjectSettings.palette = ColourPalette.nightmare;
			}
			updateOthers = true;
			break;
		case MenuObjectSettings.Settings.language:
			if (LocalizationDictionary.language != Language.English)
			{
				LocalizationDictionary.language--;
			}
			else
			{
				LocalizationDictionary.language = (Language)(Enum.GetValues(typeof(Language)).Length - 1);
			}
			// With noJapanese set, Japanese is skipped. Left goes to value Length-2, and Right
			// wraps to English, which skips just that one entry only if Japanese is the last
			// Language value.
			if (LocalizationDictionary.language == Language.Japanese && GameManager.instance.noJapanese)
			{
				LocalizationDictionary.language = (Language)(Enum.GetValues(typeof(Language)).Length - 2);
			}
			// Language, like fun and the volumes, is per player: it is applied and saved here and
			// never sent in UpdateSettings.
			LocalizationDictionary.ChangeLanguage(LocalizationDictionary.language);
			this.SaveSettings();
			break;
		case MenuObjectSettings.Settings.fun:
			if (MenuObjectSettings.fun != FunTypes.enabled)
			{
				MenuObjectSettings.fun--;
			}
			else
			{
				MenuObjectSettings.fun = (FunTypes)(Enum.GetValues(typeof(FunTypes)).Length - 1);
			}
			// Landing on maximum or kawaii from either direction completes an achievement and
			// sends a stat, every time it is reached.
			if (MenuObjectSettings.fun == FunTypes.maximum)
			{
				AchievementTracker.CompleteAchievement("mtmd");
				EOSAchievementManager.SendStat("funTypeMax", 1);
			}
			if (MenuObjectSettings.fun == FunTypes.kawaii)
			{
				AchievementTracker.CompleteAchievement("unty");
				EOSAchievementManager.SendStat("funTypeKawaii", 1);
			}
			this.SaveSettings();
			break;
		case MenuObjectSettings.Settings.musicVol:
			// Volumes move in steps of 0.1 and are not rounded, so float drift can leave a value
			// just above 0 or below 1; each step is clamped to 0 to 1.
			cooldownTimer = 0f;
			if (MenuObjectSettings.musicVolume > 0f)
			{
				MenuObjectSettings.musicVolume = Mathf.Max(MenuObjectSettings.musicVolume - 0.1f, 0f);
			}
			else
			{
				MenuObjectSettings.musicVolume = 0f;
			}
			// Music volume goes to MusicManager, effects and voices to SoundManager's sfxVol and
			// playerVol, and each change is saved straight away.
			MusicManager.SetVolume(MenuObjectSettings.musicVolume);
			this.SaveSettings();
			break;
		case MenuObjectSettings.Settings.sfxVol:
			cooldownTimer = 0f;
			if (MenuObjectSettings.sfxVolume > 0f)
			{
				MenuObjectSettings.sfxVolume = Mathf.Max(MenuObjectSettings.sfxVolume - 0.1f, 0f);
			}
			else
			{
				MenuObjectSettings.sfxVolume = 0f;
			}
			SoundManager.sfxVol = MenuObjectSettings.sfxVolume;
			this.SaveSettings();
			break;
		case MenuObjectSettings.Settings.voicesVol:
			cooldownTimer = 0f;
			if (MenuObjectSettings.voicesVolume > 0f)
			{
				MenuObjectSettings.voicesVolume = Mathf.Max(MenuObjectSettings.voicesVolume - 0.1f, 0f);
			}
			else
			{
				MenuObjectSettings.voicesVolume = 0f;
			}
			SoundManager.playerVol = MenuObjectSettings.voicesVolume;
			this.SaveSettings();
			break;
		// Resolution and quality step by -1 here and +1 in Right; vsync and fullscreen toggle the
		// same way in both directions.
		case MenuObjectSettings.Settings.resolution:
			QualityControl.ModResolution(-1);
			break;
		case MenuObjectSettings.Settings.vsync:
			QualityControl.ToggleVSync();
			break;
		case MenuObjectSettings.Settings.fullscreen:
			QualityControl.ToggleFullScreen();
			break;
		case MenuObjectSettings.Settings.quality:
			QualityControl.ModQuality(-1);
			break;
		// controlsPlayer wraps over the nine slots 0 to 8.
		case MenuObjectSettings.Settings.controlsPlayer:
			MenuObjectSettings.controlsPlayer--;
			if (MenuObjectSettings.controlsPlayer == -1)
			{
				MenuObjectSettings.controlsPlayer = 8;
			}
			break;
		case MenuObjectSettings.Settings.controlsType:
			MenuObjectSettings.controlsType = !MenuObjectSettings.controlsType;
			break;
		// The controls item walks one cursor over nine players times two types. Left lowers the
		// player only when controlsType is false and then flips the type, so from player 1, false
		// it gives 0, true, then 0, false.
		case MenuObjectSettings.Settings.controls:
			if (!MenuObjectSettings.controlsType)
			{
				MenuObjectSettings.controlsPlayer--;
				if (MenuObjectSettings.controlsPlayer == -1)
				{
					MenuObjectSettings.controlsPlayer = 8;
				}
			}
			MenuObjectSettings.controlsType = !MenuObjectSettings.controlsType;
			break;
		}
		// Only difficulty, rounds, powerups, palette and non-preview music set updateOthers; all
		// five match values are then sent together to every other client.
		if (updateOthers)
		{
			PhotonView.Get(this).RPC("UpdateSettings", PhotonTargets.Others, new object[]
			{
				(int)MenuObjectSettings.difficulty,
				MenuObjectSettings.rounds,
				(int)MenuObjectSettings.music,
				(int)MenuObjectSettings.powerups,
				(int)MenuObjectSettings.palette
			});
		}
	}

	protected override void Right()
	{
		bool updateOthers = false;
		switch (this.setThis)
		{
		case MenuObjectSettings.Settings.difficulty:
			// Mirrors Left: the last enum value wraps to fullRandom.
			if (MenuObjectSettings.difficulty != (LevelDifficulty)(Enum.GetValues(typeof(LevelDifficulty)).Length - 1))
			{
				MenuObjectSettings.difficulty++;
			}
			else
			{
				MenuObjectSettings.difficulty = LevelDifficulty.fullRandom;
			}
			updateOthers = true;
			break;
		case MenuObjectSettings.Settings.rounds:
			if (MenuObjectSettings.rounds < 100)
			{
				MenuObjectSettings.rounds += 5;
			}
			else
			{
				MenuObjectSettings.rounds = 5;
			}
			updateOthers = true;
			break;
		case MenuObjectSettings.Settings.music:
			do
			{
				if (MenuObjectSettings.music != (LevelSongs)(Enum.GetValues(typeof(LevelSongs)).Length - 1))
				{
					MenuObjectSettings.music++;
				}
				else
				{
					MenuObjectSettings.music = LevelSongs.MainMenuLoop;
				}
			}
			while (!UnlockTracker.GetUnlocked("MUS_" + MenuObjectSettings.music.ToString()));
			if (!this.justPlaySomeMusic)
			{
				updateOthers = true;
			}
			else
			{
				this.alreadyPlayingTheSong = false;
			}
			break;
		case MenuObjectSettings.Settings.powerups:
			if (MenuObjectSettings.powerups != (PowerupPackageTypes)(Enum.GetValues(typeof(PowerupPackageTypes)).Length - 1))
			{
				MenuObjectSettings.powerups++;
			}
			else
			{
				MenuObjectSettings.powerups = PowerupPackageTypes.allPowerups;
			}
			updateOthers = true;
			break;
		case MenuObjectSettings.Settings.palette:
			if (MenuObjectSettings.palette == ColourPalette.shuffle)
			{
				MenuObjectSettings.palette = ColourPalette.standard;
			}
			else if (MenuObjectSettings.palette == ColourPalette.space)
			{
				MenuObjectSettings.palette = ColourPalette.shuffle;
			}
			else if (MenuObjectSettings.palette == ColourPalette.nightmare)
			{
				MenuObjectSettings.palette = ColourPalette.space;
			}
			else
			{
				MenuObjectSettings.palette++;
			}
			if (MenuObjectSettings.palette == ColourPalette.space && !NetworkManager.instance && !UnlockTracker.dlcs.Contains(DownloadableContent.spaceAdventure))
			{
				MenuObjectSettings.palette = ColourPalette.shuffle;
			}
			updateOthers = true;
			break;
		case MenuObjectSettings.Settings.language:
			if (LocalizationDictionary.language != (Language)(Enum.GetValues(typeof(Language)).Length - 1))
			{
				LocalizationDictionary.language++;
			}
			else
			{
				LocalizationDictionary.language = Language.English;
			}
			if (LocalizationDictionary.language == Language.Japanese && GameManager.instance.noJapanese)
			{
				LocalizationDictionary.language = Language.English;
			}
			LocalizationDictionary.ChangeLanguage(LocalizationDictionary.language);
			this.SaveSettings();
			break;
		case MenuObjectSettings.Settings.fun:
			if (MenuObjectSettings.fun != (FunTypes)(Enum.GetValues(typeof(FunTypes)).Length - 1))
			{
				MenuObjectSettings.fun++;
			}
			else
			{
				MenuObjectSettings.fun = FunTypes.enabled;
			}
			if (MenuObjectSettings.fun == FunTypes.maximum)
			{
				AchievementTracker.CompleteAchievement("mtmd");
				EOSAchievementManager.SendStat("funTypeMax", 1);
			}
			if (MenuObjectSettings.fun == FunTypes.kawaii)
			{
				AchievementTracker.CompleteAchievement("unty");
				EOSAchievementManager.SendStat("funTypeKawaii", 1);
			}
			this.SaveSettings();
			break;
		case MenuObjectSettings.Settings.musicVol:
			cooldownTimer = 0f;
			// A value left off the 0.1 grid by ForceVolume, such as 0.95, steps to 1.05, which Min
			// caps at 1.
			if (MenuObjectSettings.musicVolume < 1f)
			{
				MenuObjectSettings.musicVolume = Mathf.Min(MenuObjectSettings.musicVolume + 0.1f, 1f);
			}
			else
			{
				MenuObjectSettings.musicVolume = 1f;
			}
			MusicManager.SetVolume(MenuObjectSettings.musicVolume);
			this.SaveSettings();
			break;
		case MenuObjectSettings.Settings.sfxVol:
			cooldownTimer = 0f;
			if (MenuObjectSettings.sfxVolume < 1f)
			{
				MenuObjectSettings.sfxVolume = Mathf.Min(MenuObjectSettings.sfxVolume + 0.1f, 1f);
			}
			else
			{
				MenuObjectSettings.sfxVolume = 1f;
			}
			SoundManager.sfxVol = MenuObjectSettings.sfxVolume;
			this.SaveSettings();
			break;
		case MenuObjectSettings.Settings.voicesVol:
			cooldownTimer = 0f;
			if (MenuObjectSettings.voicesVolume < 1f)
			{
				MenuObjectSettings.voicesVolume = Mathf.Min(MenuObjectSettings.voicesVolume + 0.1f, 1f);
			}
			else
			{
				MenuObjectSettings.voicesVolume = 1f;
			}
			SoundManager.playerVol = MenuObjectSettings.voicesVolume;
			this.SaveSettings();
			break;
		case MenuObjectSettings.Settings.resolution:
			QualityControl.ModResolution(1);
			break;
		case MenuObjectSettings.Settings.vsync:
			QualityControl.ToggleVSync();
			break;
		case MenuObjectSettings.Settings.fullscreen:
			QualityControl.ToggleFullScreen();
			break;
		case MenuObjectSettings.Settings.quality:
			QualityControl.ModQuality(1);
			break;
		case MenuObjectSettings.Settings.controlsPlayer:
			MenuObjectSettings.controlsPlayer++;
			if (MenuObjectSettings.controlsPlayer == 9)
			{
				MenuObjectSettings.controlsPlayer = 0;
			}
			break;
		case MenuObjectSettings.Settings.controlsType:
			MenuObjectSettings.controlsType = !MenuObjectSettings.controlsType;
			break;
		case MenuObjectSettings.Settings.controls:
			// Right raises the player only when controlsType is true and then flips the type, so
			// from 0, false it gives 0, true, then 1, false; 8, true wraps to 0, false.
			if (MenuObjectSettings.controlsType)
			{
				MenuObjectSettings.controlsPlayer++;
				if (MenuObjectSettings.controlsPlayer == 9)
				{
					MenuObjectSettings.controlsPlayer = 0;
				}
			}
			MenuObjectSettings.controlsType = !MenuObjectSettings.controlsType;
			break;
		}
		if (updateOthers)
		{
			PhotonView.Get(this).RPC("UpdateSettings", PhotonTargets.Others, new object[]
			{
				(int)MenuObjectSettings.difficulty,
				MenuObjectSettings.rounds,
				(int)MenuObjectSettings.music,
				(int)MenuObjectSettings.powerups,
				(int)MenuObjectSettings.palette
			});
		}
	}

	protected override void Up()
	{
		// Only the music2 item reacts to Up and Down, cycling unlocked songs as Left and Right do
		// for music, and nothing is broadcast.
		if (this.setThis == MenuObjectSettings.Settings.music2)
		{
			do
			{
				if (MenuObjectSettings.music != LevelSongs.MainMenuLoop)
				{
					MenuObjectSettings.music--;
				}
				else
				{
					MenuObjectSettings.music = (LevelSongs)(Enum.GetValues(typeof(LevelSongs)).Length - 1);
				}
			}
			while (!UnlockTracker.GetUnlocked("MUS_" + MenuObjectSettings.music.ToString()));
			if (this.justPlaySomeMusic)
			{
				this.alreadyPlayingTheSong = false;
			}
		}
	}

	protected override void Down()
	{
		if (this.setThis == MenuObjectSettings.Settings.music2)
		{
			do
			{
				if (MenuObjectSettings.music != (LevelSongs)(Enum.GetValues(typeof(LevelSongs)).Length - 1))
				{
					MenuObjectSettings.music++;
				}
				else
				{
					MenuObjectSettings.music = LevelSongs.MainMenuLoop;
				}
			}
			while (!UnlockTracker.GetUnlocked("MUS_" + MenuObjectSettings.music.ToString()));
			if (this.justPlaySomeMusic)
			{
				this.alreadyPlayingTheSong = false;
			}
		}
	}

	/// <summary>
	/// Applies newValue as given for the current volume item without calling SaveSettings; other
	/// items ignore it.
	/// </summary>
	public void ForceVolume(float newValue)
	{
		switch (this.setThis)
		{
		case MenuObjectSettings.Settings.musicVol:
			MenuObjectSettings.musicVolume = newValue;
			MusicManager.SetVolume(MenuObjectSettings.musicVolume);
			break;
		case MenuObjectSettings.Settings.sfxVol:
			MenuObjectSettings.sfxVolume = newValue;
			SoundManager.sfxVol = MenuObjectSettings.sfxVolume;
			break;
		case MenuObjectSettings.Settings.voicesVol:
			MenuObjectSettings.voicesVolume = newValue;
			SoundManager.playerVol = MenuObjectSettings.voicesVolume;
			break;
		}
	}

	/// <summary>
	/// Any item that is not a volume control gets 1.
	/// </summary>
	public float GetVolume()
	{
		switch (this.setThis)
		{
		case MenuObjectSettings.Settings.musicVol:
			return MenuObjectSettings.musicVolume;
		case MenuObjectSettings.Settings.sfxVol:
			return MenuObjectSettings.sfxVolume;
		case MenuObjectSettings.Settings.voicesVol:
			return MenuObjectSettings.voicesVolume;
		default:
			return 1f;
		}
	}

	/// <summary>
	/// Copies language, fun and the three volumes into the save file and requests an immediate
	/// priority save.
	/// </summary>
	private void SaveSettings()
	{
		SaveManager.saveFile.optionsSaved = true;
		SaveManager.saveFile.language = (int)LocalizationDictionary.language;
		SaveManager.saveFile.fun = (int)MenuObjectSettings.fun;
		SaveManager.saveFile.musicVolume = MenuObjectSettings.musicVolume;
		SaveManager.saveFile.sfxVolume = MenuObjectSettings.sfxVolume;
		SaveManager.saveFile.voicesVolume = MenuObjectSettings.voicesVolume;
		SaveManager.saveWhenAble = true;
		SaveManager.prioritySave = true;
		SaveManager.FileSave();
	}

	/// <summary>
	/// Runs on receiving clients. Any out-of-range value, such as rounds outside 5 to 100 or an
	/// undefined enum number, drops the whole update, so rounds of 3 changes nothing.
	/// </summary>
	[PunRPC]
	private void UpdateSettings(int newDifficulty, int newRounds, int newMusic, int newPowerups, int newPalette)
	{
		if (newRounds < 5 || newRounds > 100 || !Enum.IsDefined(typeof(LevelDifficulty), (LevelDifficulty)newDifficulty) || !Enum.IsDefined(typeof(LevelSongs), (LevelSongs)newMusic) || !Enum.IsDefined(typeof(PowerupPackageTypes), (PowerupPackageTypes)newPowerups) || !Enum.IsDefined(typeof(ColourPalette), (ColourPalette)newPalette))
		{
			return;
		}
		MenuObjectSettings.difficulty = (LevelDifficulty)newDifficulty;
		MenuObjectSettings.rounds = newRounds;
		MenuObjectSettings.music = (LevelSongs)newMusic;
		MenuObjectSettings.powerups = (PowerupPackageTypes)newPowerups;
		MenuObjectSettings.palette = (ColourPalette)newPalette;
		// Only online non-master clients apply the values to GameManager here; the master does so
		// in its own Activate.
		if (NetworkManager.instance && !PhotonNetwork.isMasterClient)
		{
			this.gameManager.currentMusic = MenuObjectSettings.music.ToString();
			this.gameManager.levelDifficulty = MenuObjectSettings.difficulty;
			this.gameManager.powerupPackage = MenuObjectSettings.powerups;
			if (MenuObjectSettings.palette == ColourPalette.shuffle)
			{
				this.gameManager.shufflePalettes = true;
			}
			else
			{
				this.gameManager.shufflePalettes = false;
				this.gameManager.SetPalette(MenuObjectSettings.palette);
			}
		}
	}

	/// <summary>
	/// Resets the match settings to fixed values with 5 rounds rather than to an instance's
	/// defaults; language, fun and volumes stay as they are.
	/// </summary>
	public static void RestartSettings()
	{
		MenuObjectSettings.difficulty = LevelDifficulty.fullRandom;
		MenuObjectSettings.rounds = 5;
		MenuObjectSettings.music = LevelSongs.MainLoop;
		MenuObjectSettings.powerups = PowerupPackageTypes.allPowerups;
		MenuObjectSettings.palette = ColourPalette.standard;
	}

	private static void CreatePlayList()
	{
	}

	/// <summary>
	/// Match settings shared by all instances and kept in step by UpdateSettings.
	/// </summary>
	public static LevelDifficulty difficulty = LevelDifficulty.fullRandom;

	public static int rounds = 10;

	public static LevelSongs music = LevelSongs.MainLoop;

	public static PowerupPackageTypes powerups = PowerupPackageTypes.allPowerups;

	public static ColourPalette palette = ColourPalette.standard;

	/// <summary>
	/// Per-player options persisted by SaveSettings.
	/// </summary>
	public static FunTypes fun = FunTypes.enabled;

	public static float musicVolume = 1f;

	public static float sfxVolume = 1f;

	public static float voicesVolume = 1f;

	/// <summary>
	/// Built by the difficulty item's Activate and read by MenuObjectRunbow when useGameSettings is
	/// set.
	/// </summary>
	public static int[] playList;

	/// <summary>
	/// Control screen cursor: player 0 to 8 plus a two-state type.
	/// </summary>
	public static int controlsPlayer = 0;

	public static bool controlsType = false;

	public bool backToDefault;

	public bool justPlaySomeMusic;

	/// <summary>
	/// Chooses the branch every input handler takes.
	/// </summary>
	public MenuObjectSettings.Settings setThis;

	private LevelDifficulty defaultDifficulty;

	private LevelDifficulty defaultDifficultyCM = LevelDifficulty.easy;

	private int defaultRounds = 10;

	private LevelSongs defaultMusic = LevelSongs.MainLoop;

	private PowerupPackageTypes defaultPowerups;

	private ColourPalette defaultPalette;

	private bool alreadyPlayingTheSong;

	/// <summary>
	/// Random-level marker per GameManager.gameMode, indexed 0 to 4: modes 0, 1 and 4 give -1, mode
	/// 2 gives -2 and mode 3 gives -3.
	/// </summary>
	private int[] randomLevelByMode = new int[]
	{
		-1,
		-1,
		-2,
		-3,
		-1
	};
}
