/*
 * Shows achievement and unlock pop-ups one at a time from a backlog that AchievementTracker fills
 * through ShowAchievement. Update runs a timer-driven cycle: each pop-up lives three seconds,
 * plays its hide animation in the last second, is destroyed, and only then is the next entry
 * taken. ShowDisplay and ShowDisplayUnlock build the pop-up from the achievementDisplay prefab and
 * requeue their entry while one is already showing or a level transition is active.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Queues achievement and unlock pop-ups and shows one at a time. In the backlog, a non-negative
/// value is an achievement index and a negative value is the complement (~index) of an achievement whose
/// first unlock is shown.
/// </summary>
public class AchievementViewer : MonoBehaviour {
	public GameObject achievementDisplay;

	public Achievement[] achievements = new Achievement[0];
	private int currIndex;
	private GameObject currDisplay;
	private Animator displayAnimator;
	private float displayTimer;
	private bool transitioning;
	private List<int> displayBackLog = new List<int>();

	void Start() {
		PrintAll ();
	}

	void Update() {
		// While a LevelTransition exists nothing advances; on the first frame after it ends, a
		// pop-up with more than a second left is shown again, and one in its last second has its
		// timer zeroed so it is removed.
		if (LevelTransition.instance == null) {
			if ((transitioning && displayTimer > 1f)) {
				if(currIndex >= 0) {
					ShowDisplay(currIndex);
				}else{
					ShowDisplayUnlock(currIndex);
				}
			}else if(transitioning && displayTimer > 0f) {
				displayTimer = 0f;
			}else if (displayTimer > 0f) {
				// The timer counts down from 3: below 1 showAchievement is cleared to play the
				// hide animation, at 0 the next frame destroys the display, and the frame after
				// that takes the next entry.
				displayTimer -= Time.deltaTime;

				if(displayTimer < 1f && displayAnimator)
					displayAnimator.SetBool("showAchievement", false);
			}else if(currDisplay != null) {
				Destroy(currDisplay);
			}else if(displayBackLog.Count > 0) {
				// Entries are taken first in, first out.
				currIndex = displayBackLog[0];
				displayBackLog.RemoveAt(0);
				if(currIndex >= 0) {
					ShowDisplay(currIndex);
				}else{
					// A negative entry is turned back into an index with ~, so -6 gives 5; it is
					// dropped if that achievement's first unlock was unlocked in the meantime.
					if(!UnlockTracker.GetUnlocked(achievements[~currIndex].unlocks[0])) {
						ShowDisplayUnlock(currIndex);
					}
				}
			}

			transitioning = false;
		}else{
			transitioning = true;
		}
	}

	/**
	 * Shows Achievement
	 */
	public void ShowAchievement(int index) {
		displayBackLog.Add(index);
	}
	public void ShowDisplay(int index) {
		// A name shorter than two characters gives no achievement pop-up: only its first unlock is
		// queued, and only while still locked. This and the later branches read unlocks[0] and
		// expect at least one unlock.
		if(achievements[index].name.Length < 2) {
			if(!UnlockTracker.GetUnlocked(achievements[index].unlocks[0])) {
				displayBackLog.Add(~index);
			}
		}else{
			// When another pop-up exists or a transition is running, the index is requeued at the
			// back instead.
			if(currDisplay == null && LevelTransition.instance == null) {
				currDisplay = Instantiate (achievementDisplay);

				if(Camera.main != null) {
					currDisplay.transform.parent = Camera.main.transform;
				}
				displayAnimator = currDisplay.GetComponent<Animator>();
				if(displayAnimator) {
					displayAnimator.SetBool("showAchievement", true);
				}

				foreach(Renderer currRenderer in currDisplay.gameObject.GetComponentsInChildren<Renderer>()) {
					// Layer 11 is used while a VictoryScreen exists, otherwise the default layer
					// 0.
					currRenderer.gameObject.layer = (FindObjectOfType<VictoryScreen>() ? 11 : 0);
				}

				foreach(LocalizedText currLocText in currDisplay.GetComponentsInChildren<LocalizedText>()) {
					// An empty name leaves the prefab's texts as they are.
					if(currLocText.name == "AchievementName" && achievements[index].name != "") {
						currLocText.Write(achievements[index].name);
					}
					if(currLocText.name == "RecordComplete" && achievements[index].name != "") {
						currLocText.Write("achievement complete");
					}
				}

				// Unlock pop-ups are queued behind this one: a single locked unlock queues this
				// index, while more than one unlock checks the 17 achievements before it, index-17
				// to index-1, queueing each whose first unlock is still locked.
				if(achievements[index].unlocks.Length == 1 && !UnlockTracker.GetUnlocked(achievements[index].unlocks[0])) {
					displayBackLog.Add(~index);
				}else if(achievements[index].unlocks.Length > 1) {
					for(int i = 17; i > 0; i--) {
						if(!UnlockTracker.GetUnlocked(achievements[index - i].unlocks[0])) {
							displayBackLog.Add(~(index - i));
						}
					}
				}

				// Three seconds in all: two shown, the last one for the hide animation.
				displayTimer = 3f;
			}else{
				displayBackLog.Add(index);
			}
		}
	}

	/**
	 * Shows Unlock
	 */
	public void ShowDisplayUnlock(int index) {
		if(currDisplay == null && LevelTransition.instance == null) {
			// Every unlock of the achievement is applied when its pop-up appears, though only the
			// first is named and pictured.
			AchievementTracker.CheckUnlocks(achievements[~index].unlocks);

			currDisplay = Instantiate (achievementDisplay);
			
			if (Camera.main != null) {
				currDisplay.transform.parent = Camera.main.transform;
			}
			displayAnimator = currDisplay.GetComponent<Animator>();
			if(displayAnimator) {
				displayAnimator.SetBool("showAchievement", true);
			}
			
			foreach(Renderer currRenderer in currDisplay.gameObject.GetComponentsInChildren<Renderer>()) {
				currRenderer.gameObject.layer = (FindObjectOfType<VictoryScreen>() ? 11 : 0);
			}

			// Unlock keys are split on '_'; the first part selects character or art, the second
			// names the costume and icon. A key without '_' fails at unlockParts[1].
			string[] unlockParts = achievements [~index].unlocks [0].Split ('_');
			CostumesManager tempCostMan = GetComponent<CostumesManager> ();

			// A voice line plays only for CHAR unlocks whose costume is a character;
			// CostumesManager is read from this same GameObject.
			if (unlockParts [0] == "CHAR" && tempCostMan.GetCostume (unlockParts [1]).character) {
				SoundManager.PlayVoice ("Select", false, 0, 2, unlockParts [1]);
			}

			foreach(SpriteRenderer currRenderer in currDisplay.GetComponentsInChildren<SpriteRenderer>()) {
				if(currRenderer.name == "AchievementIcon") {
					// If no sprite is found, the prefab's icon stays in place.
					Sprite sprite = Resources.Load<Sprite>("Achievements/Icons/Unlock_" + unlockParts[1]);

					if(sprite != null) {
						currRenderer.sprite = sprite;
					}
				}
			}

			foreach(LocalizedText currLocText in currDisplay.GetComponentsInChildren<LocalizedText>()) {
				if(currLocText.name == "AchievementName") {
					if (unlockParts [0] == "CHAR") {
						currLocText.Write (tempCostMan.GetCostumeName (unlockParts [1]));
					} else {
						currLocText.Write ("art");
					}
				}
				if(currLocText.name == "RecordComplete") {
					currLocText.Write("unlocked");
				}
			}
			
			displayTimer = 3f;
		}else{
			displayBackLog.Add(index);
		}
	}

	/**
	 * Resets backend
	 */
	public void ClearAll() {
		// Returns the cycle to idle; currIndex keeps its last value until the next entry is taken.
		if(currDisplay) {
			Destroy(currDisplay);
		}
		displayTimer = 0f;	
		displayBackLog.Clear();
	}

	/**
	 * Print all achievements
	 */
	public void PrintAll() {
		string tempStr = "";

		for(int i = 0; i < achievements.Length; i++) {
			if(achievements[i].checkStat.Length > 1) {
				tempStr += achievements [i].key + "\n";
				if(achievements[i].checkStat.Length > 0) {
					tempStr += achievements [i].checkStat [0].key + "\n";
					tempStr += achievements [i].checkStat [0].tarValue + "\n";
				}
				tempStr += achievements [i].name + "\n";
				tempStr += achievements [i].description + "\n\n";
			}
		}
	}

	[System.Serializable]
	public class Achievement {
		public string key;
		public string name;
		public string description;
		public bool add;
		public Sprite icon;
		public AchievementTracker.AchievementData.CheckStat[] checkStat = new AchievementTracker.AchievementData.CheckStat[0];
		public string[] unlocks = new string[0];

		/// <summary>
		/// Constructors without a stats argument leave checkStat empty, and AchievementTracker
		/// never completes such entries from stats.
		/// </summary>
		public Achievement(string newKey, string newName) {
			key = newKey;
			name = newName;
			description = "";
			checkStat = new AchievementTracker.AchievementData.CheckStat[0];
		}

		public Achievement(string newKey, string newName, string newDescription) {
			key = newKey;
			name = newName;
			description = newDescription;
			checkStat = new AchievementTracker.AchievementData.CheckStat[0];
		}

		public Achievement(string newKey, string newName, string newDescription, string[] newUnlocks) {
			key = newKey;
			name = newName;
			description = newDescription;
			unlocks = newUnlocks;
			checkStat = new AchievementTracker.AchievementData.CheckStat[0];
		}

		public Achievement(string newKey, string newName, string newDescription, AchievementTracker.AchievementData.CheckStat[] newStats) {
			key = newKey;
			name = newName;
			description = newDescription;
			checkStat = newStats;
		}

		public Achievement(string newKey, string newName, string newDescription, string[] newUnlocks, AchievementTracker.AchievementData.CheckStat[] newStats) {
			key = newKey;
			name = newName;
			description = newDescription;
			unlocks = newUnlocks;
			checkStat = newStats;
		}
	}
}
