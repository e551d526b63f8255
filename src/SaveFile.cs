using System.Collections.Generic;

/// <summary>
/// Everything the game keeps between runs, written as one file by SaveManager. A fresh save holds
/// the defaults below: no options saved, full volumes, the adventure intro still to come, and empty
/// progress arrays, which ChallengeMenu reads as "no progress yet".
/// </summary>
[System.Serializable]
public class SaveFile
{
	// Options
	public bool optionsSaved = false;
	public int language = (int)Language.English;
	public int fun = (int)FunTypes.enabled;
	public float musicVolume = 1f;
	public float sfxVolume = 1f;
	public float voicesVolume = 1f;

	// Stats, kept as three parallel lists (key, value, description) of StatTracker.Stat
	public bool statsSaved = false;
	public string[] statKeys = new string[0];
	public int[] statValues = new int[0];
	public string[] statNames = new string[0];

	// Unlocks by name
	public string[] unlocks = new string[0];

	// Adventure: true until the opening animatic has been left. Space: set on the first visit.
	public bool adventureFirstTime = true;
	public bool spaceFirstTime = false;

	// Challenge grids, row-major, gridSize * gridSize entries (+1 for Satura in adventure)
	public bool[] challengeUnlocked = new bool[0];
	public bool[] challengeComplete = new bool[0];
	public float[] challengeRecord = new float[0];
	public int challengeMedals = 0;
	public bool[] challengeSpaceUnlocked = new bool[0];
	public bool[] challengeSpaceComplete = new bool[0];
	public float[] challengeSpaceRecord = new float[0];
	public int challengeSpaceMedals = 0;

	public bool saturaUnlocked = false;
	public bool pluntoUnlocked = false;
	public bool posterUnlocked0 = false;
	public bool posterUnlocked1 = false;
	public bool posterUnlocked2 = false;
	public bool posterUnlocked3 = false;
	public bool spacePosterUnlocked = false;

	// Named flags and flag lists (SaveManager.SaveBool / SaveBoolArray)
	public Dictionary<string, bool> bools = new Dictionary<string, bool>();
	public Dictionary<string, bool[]> boolArrays = new Dictionary<string, bool[]>();
}
