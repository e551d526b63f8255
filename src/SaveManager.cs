using System;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Holds the save file in memory and writes it to Application.persistentDataPath as JSON.
/// Callers change saveFile and raise saveWhenAble (write at the next safe moment: no level
/// transition and no game being played, or a paused one) or prioritySave (write on the next
/// frame); CheckSave, run once a frame by GameManager, acts on them. Every write shows the saving
/// indicator.
/// </summary>
public static class SaveManager
{
	public const string fileName = "savefile.json";
	public const string indicatorPath = "SaveIndicator";

	public static SaveFile saveFile = new SaveFile();
	public static bool saveWhenAble = false;
	public static bool prioritySave = false;

	private static SaveIndicator indicator;
	private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

	private static string FilePath()
	{
		return Path.Combine(Application.persistentDataPath, fileName);
	}

	/// <summary>
	/// Reads the save file; a missing or unreadable file gives a fresh save.
	/// </summary>
	public static void FileLoad()
	{
		SaveFile loaded = null;
		string path = FilePath();
		if (File.Exists(path))
		{
			try
			{
				loaded = JsonSerializer.Deserialize<SaveFile>(File.ReadAllText(path), jsonOptions);
			}
			catch (Exception e)
			{
				Debug.Log("Save file could not be read, starting a new one: " + e.Message);
			}
		}
		saveFile = loaded ?? new SaveFile();
		saveWhenAble = false;
		prioritySave = false;
	}

	/// <summary>
	/// Writes the save file now (with the latest stats) and clears both save requests.
	/// </summary>
	public static void FileSave()
	{
		saveWhenAble = false;
		prioritySave = false;
		CopyStats();
		try
		{
			File.WriteAllText(FilePath(), JsonSerializer.Serialize(saveFile, jsonOptions));
		}
		catch (Exception e)
		{
			Debug.Log("Save failed: " + e.Message);
			return;
		}
		ShowIndicator();
	}

	/// <summary>
	/// A save point (end of a level, a challenge result, the Bowhemoth screen): writes the file if
	/// anything asked to be saved, or always when force is set.
	/// </summary>
	public static void SaveData(bool force)
	{
		if (force || saveWhenAble || prioritySave)
			FileSave();
	}

	/// <summary>
	/// Wipes the save back to a fresh one and writes it.
	/// </summary>
	public static void ClearData()
	{
		saveFile = new SaveFile();
		FileSave();
	}

	/// <summary>
	/// Run once a frame: a priority save is written at once, a plain request when able.
	/// </summary>
	public static void CheckSave()
	{
		if (prioritySave || (saveWhenAble && AbleToSave()))
			FileSave();
	}

	private static bool AbleToSave()
	{
		if (LevelTransition.instance != null || Application.isLoadingLevel)
			return false;
		return GameManager.instance == null || !GameManager.instance.IsAGameRunning() || InputParser.pause;
	}

	public static bool LoadBool(string key)
	{
		bool value;
		return saveFile.bools.TryGetValue(key, out value) && value;
	}

	public static void SaveBool(string key, bool value)
	{
		saveFile.bools[key] = value;
		saveWhenAble = true;
	}

	/// <summary>
	/// Returns a copy of the stored list, or an empty array for a key never saved.
	/// </summary>
	public static bool[] LoadBoolArray(string key)
	{
		bool[] value;
		if (saveFile.boolArrays.TryGetValue(key, out value) && value != null)
			return (bool[])value.Clone();
		return new bool[0];
	}

	public static void SaveBoolArray(string key, bool[] value)
	{
		saveFile.boolArrays[key] = value == null ? new bool[0] : (bool[])value.Clone();
		saveWhenAble = true;
	}

	/// <summary>
	/// The stats as last saved; empty on a fresh save.
	/// </summary>
	public static StatTracker.Stat[] LoadStatArray()
	{
		StatTracker.Stat[] loaded = new StatTracker.Stat[saveFile.statKeys.Length];
		for (int i = 0; i < loaded.Length; i++)
		{
			loaded[i] = new StatTracker.Stat(saveFile.statKeys[i], saveFile.statValues[i], saveFile.statNames[i]);
		}
		return loaded;
	}

	/// <summary>
	/// Once StatTracker has built its list (statsSaved), the save keeps a copy of it, with each value
	/// taken from the stat service when it has one.
	/// </summary>
	private static void CopyStats()
	{
		StatTracker.Stat[] stats = StatTracker.stats;
		if (!saveFile.statsSaved || stats == null || stats.Length == 0)
			return;
		saveFile.statKeys = new string[stats.Length];
		saveFile.statValues = new int[stats.Length];
		saveFile.statNames = new string[stats.Length];
		for (int i = 0; i < stats.Length; i++)
		{
			int value = stats[i].value;
			int serviceValue;
			if (SteamManager.Initialized && Steamworks.SteamUserStats.GetStat(stats[i].key, out serviceValue))
				value = serviceValue;
			saveFile.statKeys[i] = stats[i].key;
			saveFile.statValues[i] = value;
			saveFile.statNames[i] = stats[i].toString;
		}
	}

	/// <summary>
	/// Shows the "saving" label (the Resources prefab at indicatorPath, or a plain one when there is
	/// none). It needs the GameManager and only one is shown at a time.
	/// </summary>
	private static void ShowIndicator()
	{
		if (GameManager.instance == null || indicator != null)
			return;
		GameObject prefab = Resources.Load<GameObject>(indicatorPath);
		GameObject indicatorObject;
		if (prefab != null)
		{
			indicatorObject = UnityEngine.Object.Instantiate(prefab);
			indicator = indicatorObject.GetComponent<SaveIndicator>();
		}
		else
		{
			indicatorObject = new GameObject("_SaveIndicator");
			indicator = indicatorObject.AddComponent<SaveIndicator>();
			indicator.position = new Vector2(0.95f, 0.95f);
		}
	}
}
