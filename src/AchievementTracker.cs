/*
 * Keeps the run-time completion state of every achievement in step with local save data, stat
 * thresholds and Steam. Init copies the definitions from the AchievementViewer on the GameManager,
 * restores saved flags by position and then checks each entry against Steam or the current stats.
 * New completions go through CompleteAchievement, which queues a pop-up on the viewer, reports to
 * Steam and saves. The achievements array and viewer.achievements must stay parallel, because
 * CompleteAchievement and CheckAllUnlocks index both with the same i.
 */
using UnityEngine;
using Steamworks;
using System;
using System.Collections.Generic;

/**
 * Keeps track of achievements. Loads them from local save data
 * and syncs them with Steam.
 */
[System.Serializable]
public static class AchievementTracker {
	private static AchievementViewer viewer;

	public static AchievementData[] achievements = new AchievementData[0];

	private static bool initialized = false;

	public static void Init() {
		// initialized is set before the viewer lookup, so if the GameManager has no
		// AchievementViewer the array stays empty and later Init calls do nothing until
		// ResetAchievements.
		if(!initialized) {
			initialized = true;
			viewer = GameManager.instance.GetComponent<AchievementViewer>();

			if(viewer != null) {
				bool[] savedFlags = SaveManager.LoadBoolArray("Achievements");

				// Saved flags are used as-is only when their count equals the number of
				// definitions, and each flag is matched to a definition by position.
				if(VerifyAchievements(savedFlags)) {
					String tempString = "";

					achievements = new AchievementData[viewer.achievements.Length];
					for(int i = 0; i < viewer.achievements.Length; i++) {
						achievements[i] = new AchievementData(viewer.achievements[i].key, viewer.achievements[i].checkStat, savedFlags[i], viewer.achievements[i].add);
						tempString += viewer.achievements[i].key + ": " + savedFlags[i].ToString() + ", ";
					}

					CheckAllAchievements();
				}else{
					// On a count mismatch every entry starts incomplete, then the overlapping
					// prefix is copied: 30 definitions and 28 saved flags restore indices 0 to 27
					// and leave 28 and 29 false.
					achievements = new AchievementData[viewer.achievements.Length];
					for(int i = 0; i < viewer.achievements.Length; i++) {
						achievements[i] = new AchievementData(viewer.achievements[i].key, viewer.achievements[i].checkStat, false, viewer.achievements[i].add);
					}

					if(savedFlags.Length > 0) { // this will trigger on a new save file from 2.2
						for(int i = 0; i < Mathf.Min(achievements.Length, savedFlags.Length); i++) {
							achievements[i].isComplete = savedFlags[i];
						}
					}

					CheckAllAchievements();
				}
			}
		}
	}

	/**
	 * Is Achievement Complete
	 */
	public static bool GetAchievement(string tarKey){
		for(int i = 0; i < achievements.Length; i++) {
			if(achievements[i].key == tarKey) {
				return achievements[i].isComplete;
			}
		}

		return false;
	}

	/**
	 * Is Achievement Completed (From Index)
	 */
	public static bool GetAchievement(int index) {
		return (index < achievements.Length ? achievements [index].isComplete : false);
	}

	/**
	 * Sets achievement as Completed (From Key)
	 */
	public static bool CompleteAchievement(string tarKey) {
		for(int i = 0; i < achievements.Length; i++) {
			if(achievements[i].key == tarKey) {
				return CompleteAchievement(i);
			}
		}

		return false;
	}
	/**
	 * Sets achievement as Completed (From Index)
	 */
	public static bool CompleteAchievement(int index) {
		// Returns true only when the entry goes from incomplete to complete; an entry that is
		// already complete, or an index at or past the end, returns false and triggers nothing.
		if(index < achievements.Length) {
			if(!achievements [index].isComplete) {
				// The flag is set before the pop-up is queued, so repeat calls from later stat
				// checks return false and queue no second pop-up.
				achievements [index].isComplete = true;
				Debug.Log (viewer.achievements [index].name + " completed.");

				viewer.ShowAchievement (index);

				if(SteamManager.Initialized) {
					SteamUserStats.SetAchievement (achievements [index].key);
				}

				StatTracker.SaveStats(true);

				return true;
			}

			return false;
		}else{
			return false;
		}

	}
	/**
	 * Print all achievements
	 */
	public static void PrintAchievements() {
		for(int i = 0; i < achievements.Length; i++) {
			Debug.Log (achievements[i].key + ": " + achievements[i].isComplete.ToString());
		}
	}

	/**
	 * Saves achievements to file
	 */
	public static void SaveAchievements() {
		Debug.Log ("Saving achievements");
		
		// Flags are written in array order, which is the order Init reads them back, so reordering
		// the viewer's list pairs saved flags with different achievements.
		bool[] tempBools = new bool[achievements.Length];

		for(int i = 0; i < achievements.Length; i++) {
			tempBools[i] = achievements[i].isComplete;
		}
		
		SaveManager.SaveBoolArray("Achievements", tempBools);
	}

	public static int[] GetWatchers(string tarKey) {
		List<int> watchers = new List<int> ();

		// An achievement is added once for each checkStat entry that matches, so one that lists
		// the same stat twice appears twice.
		for(int i = 0; i < achievements.Length; i++) {
			for(int j = 0; j < achievements[i].checkStat.Length; j++) {
				if(achievements[i].checkStat[j].key == tarKey) {
					watchers.Add (i);
				}
			}
		}

		return watchers.Count > 0 ? watchers.ToArray() : new int[0];
	}

	public static void CheckAchievement(int index, bool allCheck = false) {
		if(achievements [index].checkStat.Length > 0) {
			bool complete = true;

			// In add mode the listed stats are summed and compared with the tarValue of the last
			// entry: stats of 3 and 4 against a final target of 10 total 7 and stay incomplete.
			if(achievements [index].add) {
				int total = 0;
				int target = 0;

				for(int j = 0; j < achievements [index].checkStat.Length; j++) {
					total += StatTracker.GetStat(achievements[index].checkStat[j].key);
					target = achievements [index].checkStat[j].tarValue;
				}

				complete = total >= target;
			}else{
				for(int j = 0; j < achievements [index].checkStat.Length; j++) {
					complete = (complete && StatTracker.GetStat(achievements[index].checkStat[j].key) >= achievements[index].checkStat[j].tarValue);
				}
			}

			// A normal check completes through CompleteAchievement, with pop-up and save. With
			// allCheck the entry is set silently: Steam is told and its stats stored, but no
			// pop-up is queued and nothing is saved locally.
			if(complete && !allCheck) {
				CompleteAchievement (index);
			}else if(complete && allCheck && !achievements [index].isComplete) {
				if(SteamManager.Initialized) {
					SteamUserStats.SetAchievement (achievements [index].key);
					SteamUserStats.StoreStats();
				}
				
				achievements [index].isComplete = true;
			}
		}
	}

	public static void ResetAchievements() {
		// Clearing initialized lets Init rebuild from the viewer; PrintAchievements then logs
		// nothing because the array is empty.
		initialized = false;
		achievements = new AchievementData[0];
		PrintAchievements();
	}

	private static void CheckAllAchievements() {
		bool achievementComplete;

		for(int i = 0; i < achievements.Length; i++) {
			// When Steam answers, its state replaces the local flag, even clearing one that was
			// complete; without Steam, incomplete stat-based entries are checked silently.
			if(SteamManager.Initialized && SteamUserStats.GetAchievement(achievements[i].key, out achievementComplete)) {
				achievements[i].isComplete = achievementComplete;
			}else{
				if (!achievements [i].isComplete && achievements[i].checkStat.Length > 0) {
					CheckAchievement (i, true);
				}
			}
		}
	}

	/**
	 * Checks all achievements for unlocks from code.
	 */
	public static void CheckAllUnlocks() {
		for(int i = 0; i < achievements.Length; i++) {
			if (achievements [i].isComplete && viewer.achievements [i].unlocks.Length > 0) {
				CheckUnlocks(viewer.achievements [i].unlocks);
			}
		}
	}

	/**
	 * Checks array of unlocks from code.
	 */
	public static void CheckUnlocks(string[] newUnlocks) {
		for (int i = 0; i < newUnlocks.Length; i++) {
			UnlockTracker.SetUnlocked(newUnlocks[i]);
		}
	}

	private static bool VerifyAchievements(bool[] savedFlags) {
		if(viewer.achievements.Length == savedFlags.Length) {
			return true;
		}

		return false;
	}

	[System.Serializable]
	public class AchievementData {
		public string key;
		public bool isComplete;
		public bool add;
		public CheckStat[] checkStat = new CheckStat[0];

		public AchievementData(string newKey, bool newComplete = false, bool newAdd = false) {
			key = newKey;
			isComplete = newComplete;
			checkStat = new CheckStat[0];
			add = newAdd;
		}

		public AchievementData(string newKey, CheckStat[] newCheckStat, bool newComplete = false, bool newAdd = false) {
			key = newKey;
			isComplete = newComplete;
			checkStat = newCheckStat;
			add = newAdd;
		}

		[System.Serializable]
		public class CheckStat {
			public string key;
			public int tarValue;

			public CheckStat(string newKey) {
				key = newKey;
				tarValue = 1;
			}

			public CheckStat(string newKey, int newTar) {
				key = newKey;
				tarValue = newTar;
			}
		}
	}
}
