/*
 * Represents one selectable challenge node: it tracks whether the node is unlocked and its best
 * medal rating, and shows both through its own sprite, slot sprites and three medal sprites. Start
 * checks the difficulty and then applies the stored unlocked flag and rating once.
 * SetComplete(bool) turns recordTime into a rating against clearTimes and hands it to
 * SetComplete(int), which fires achievements, stats and unlocks on first completion. SetColor
 * takes its colours from the ChallengeDisplay in the scene.
 */
using UnityEngine;

public class Challenge : MonoBehaviour {
	public Vector2 coord = Vector2.zero;
	public string name = "Unnamed Challenge";
	public string description = "Beat this challenge!";

	/// <summary>
	/// -1 means not yet completed; 0 to 2 is the best medal earned.
	/// </summary>
	public int completeRating = -1;
	public float recordTime = -1;

	public int difficulty = -1;
	public int fragmentNum = -1;

	public string[] achievements = new string[0];
	public string[] unlocks = new string[0];

	public float[] clearTimes;

	public bool unlocked = false;
	public bool complete = false;
	public SpriteRenderer[] medalSprite = new SpriteRenderer[0];
	public SpriteRenderer[] slotSprite = new SpriteRenderer[0];
	public GameObject medalParticle;

	public Color difficultyColor;

	public string targetScene = "";
	public int targetChallenge = -1;

	bool initialized = false;

	void Start(){
		// An out-of-range difficulty is replaced with a random index 0 to 3, because it indexes
		// ChallengeDisplay.difficultyColors.
		if(difficulty < 0 || difficulty > 3){
			difficulty = UnityEngine.Random.Range(0, 4);
		}
		if(!initialized){
			SetUnlocked(unlocked);
			SetComplete(completeRating);
		}
	}

	public void SetUnlocked(bool newUnlocked){
		// A node with an empty targetScene can never count as unlocked, whatever is passed in.
		unlocked = newUnlocked && targetScene != "";
		foreach(SpriteRenderer sr in slotSprite){
			sr.enabled = unlocked;
		}
		SetColor();
	}

	public void SetComplete(int newRating){
		// Completion is sticky: a later call with -1 cannot clear it once a rating has been
		// stored.
		complete = newRating >= 0 || completeRating >= 0;
		// Rewards fire only on the first transition out of -1, so a stored rating passed in again
		// from Start does not repeat them.
		if(completeRating == -1 && complete){
			//unlock achievements
			for(int i = 0; i < achievements.Length; i ++){
				AchievementTracker.CompleteAchievement(achievements[i]);
				switch(achievements[i])
				{
					case "forest1":
						Debug.Log("Sending Forest Defeat");
						EOSAchievementManager.SendStat("forestSatDefeat", 1);
						break;
					case "island1":
						Debug.Log("Sending Luau Defeat");
						EOSAchievementManager.SendStat("luauSatDefeat", 1);
						break;
					case "prison1":
						Debug.Log("Sending Jail Defeat");
						EOSAchievementManager.SendStat("jailSatDefeat", 1);
						break;
					case "nightmare1":
						Debug.Log("Sending Manor Defeat");
						EOSAchievementManager.SendStat("manorSatDefeat", 1);
						break;
				}
			}
			//unlock prereqs
			for(int i = 0; i < unlocks.Length; i ++){
				UnlockTracker.SetUnlocked(unlocks[i]);
			}
		}
		// The rating only ever rises; a worse result keeps the previous best.
		if(newRating > completeRating){
			completeRating = newRating;
		}
		if(this.gameObject.GetComponent<SpriteRenderer>() != null){
			if(newRating >= 0){
				// This faint white can be overwritten by the next SetColor call, which sets its
				// own colour and alpha.
				this.gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.1f);
			}
		}
		// Shows medals 0 through completeRating and hides the rest, e.g. rating 1 lights medals 0
		// and 1 and hides 2.
		for(int i = 0; i < completeRating + 1; i ++){
			medalSprite[i].enabled = true;
		}
		for(int i = completeRating + 1; i < 3; i ++){
			medalSprite[i].enabled = false;
		}
		if(!initialized){
			initialized = true;
			return;
		}
	}

	/// <summary>
	/// The bool argument is ignored; the rating comes from recordTime checked against the strictest
	/// threshold first, e.g. clearTimes {120, 90, 60} with a record of 75 gives rating 1.
	/// </summary>
	public void SetComplete(bool newRating){
		if (recordTime >= 0)
		{
			if (recordTime <= clearTimes[2])
			{
				SetComplete(2);
			}
			else if (recordTime <= clearTimes[1])
            {
				SetComplete(1);
            }
			else if (recordTime <= clearTimes[0])
            {
				SetComplete(0);
            }
			else
            {
				SetComplete(-1);
            }
		}
		else
        {
			SetComplete(-1);
        }
		
	}

	public void NewMedal(){

		// Spawns the effect at the slot one past the current rating, clamped to 0 to 2. Pitch
		// rises per slot: 1, about 1.258 and about 1.494.
		Instantiate(medalParticle, medalSprite[Mathf.Clamp(completeRating + 1, 0, 2)].transform.position - Vector3.forward, Quaternion.identity);
		if(completeRating + 1 == 0){
			SoundManager.Play("GUI/Medal", false, Mathf.Pow(1.059f, 0));
		}
		if(completeRating + 1 == 1){
			SoundManager.Play("GUI/Medal", false, Mathf.Pow(1.059f, 4));
		}
		if(completeRating + 1 == 2){
			SoundManager.Play("GUI/Medal", false, Mathf.Pow(1.059f, 7));
		}
	}
	
	void SetColor(){
		if(difficulty < 0 || difficulty > 3){
			difficulty = UnityEngine.Random.Range(0, 4);
		}
		Color color = FindObjectOfType<ChallengeDisplay>().difficultyColors[difficulty];
		medalSprite[0].color = color;
		medalSprite[1].color = color;
		medalSprite[2].color = color;
		difficultyColor = color;
		if(complete){
			difficultyColor = Color.white;
		}
		// Multiplying also scales alpha, but alpha is reset on the next line anyway.
		if(targetScene == ""){
			difficultyColor *= 0.25f;
		}
		difficultyColor.a = completeRating >= 0 ? 0.1f : 1f;
		
		// Locked overrides every earlier choice with a translucent black.
		if(!unlocked){
			difficultyColor = new Color(0f, 0f, 0f, 0.6f);
		}
		if(this.gameObject.GetComponent<SpriteRenderer>() != null){
			this.gameObject.GetComponent<SpriteRenderer>().color = difficultyColor;
		}
	}
}
