/*
 * Plays one-shot 2D sounds loaded from the Resources "Sound/" folder. Each sound gets a throwaway
 * GameObject with its own AudioSource, which is destroyed once the clip has finished. The string
 * overloads build a resource path and pass the loaded clip to Play, which hands it to PlayPitched;
 * PlayVoice, PlayCombat and PlayMenuScroll only choose paths and pitches on top of that. Volume is
 * read from the static playerVol or sfxVol when a sound starts, so a later change does not reach
 * sounds already playing. A negative pitch argument means a random pitch centred on 1.
 */
using UnityEngine;

public static class SoundManager
{
	/// <summary>
	/// Volume for sounds played with isPlayer true, read each time a source is created; sfxVol
	/// covers every other sound.
	/// </summary>
	public static float playerVol = 1.0f;	
	public static float sfxVol = 1.0f;
	private static AudioClip[] soundHolder;
	
	public static void Init() {
		soundHolder = Resources.LoadAll<AudioClip>("Sound/");
	}
	
	public static bool Play(string newClip, bool isPlayer = false, float pitch = 1f, bool persist = false) {
		// The name is a path relative to Resources/Sound/, e.g. "GUI/MenuScroll"; if nothing loads
		// there, the clip overload receives null and returns false.
		return Play(Resources.Load<AudioClip>("Sound/" + newClip), isPlayer, pitch, persist);
	}
	
	/// <summary>
	/// Returns true once a non-null clip has been started; a null clip plays nothing and returns
	/// false.
	/// </summary>
	public static bool Play(AudioClip tempClip, bool isPlayer = false, float pitch = 1f, bool persist = false) {
		if(tempClip != null) {
			PlayPitched(tempClip, isPlayer, pitch);
			return true;
		}
		
		return false;
	}
	
	public static float GetVolume(bool isPlayer = false) {
		if(isPlayer) {
			return playerVol;
		}
		return sfxVol;
	}
		
	// returns real pitch, if negative that means randomize between 1 - abs(pitch) and 1 + abs(pitch)
	public static float GetPitch(float pitch) {
		// Example: pitch -0.05 gives a random value from 0.95 to 1.05, while zero and positive
		// values come back unchanged.
		if(pitch < 0) {
			pitch = Random.Range(1 - Mathf.Abs(pitch), 1 + Mathf.Abs(pitch));
		}
		return pitch;
	}
	
	// grab one of the character voices
	// "CURRENT" means the player's current skin choice - used for rejecting taunts, edge-slip, etc.
	public static bool PlayVoice(string newClip, bool isVal = false, int playerNum = 0, int numRand = 0, string costumeCode = "CURRENT") {
		// The CURRENT branch builds a path under Player/Val or Player/Hue and plays at pitch
		// -0.05, which randomizes to 0.95–1.05; e.g. "Jump" with isVal true and numRand 2 becomes
		// "Player/Val/Val0Jump1" or "Player/Val/Val0Jump2".
		if(costumeCode == "CURRENT") {
			newClip = "Player/" + (isVal ? "Val/Val" : "Hue/Hue") + 0 + newClip;
			// The int overload of Random.Range excludes its upper bound, so numRand + 1 yields
			// suffixes 1 through numRand; numRand 0 adds no suffix.
			newClip += numRand > 0 ? (Random.Range(1, numRand + 1) + "") : "";
			return Play(newClip, true, -0.05f);
		}	
		else if(costumeCode == "SPST"){
			// Voice clips for SPST are read from the STUR folder and names.
			costumeCode = "STUR";
		}

		// For any costume other than CURRENT, the caller's numRand is replaced by the table count;
		// a count of 0, which unknown costumes and clip names also get, plays nothing and returns
		// false.
		numRand = GetNumRand(newClip, costumeCode);
		if(numRand != 0) {
			// Example: "Hit" with ARID gives count 3 and a path such as "Player/ARID/ARIDHit2",
			// played at fixed pitch 1.
			newClip = "Player/" + costumeCode + "/" + costumeCode + newClip + (numRand > 0 ? (Random.Range(1, numRand + 1) + "") : "");
			return Play(newClip, true);
		}
		
		return false;
	}
	
	// grab one of the character taunts
	public static AudioSource PlayTaunt(bool isVal = false, int playerNum = 0, string costumeCode = "CURRENT") {
		AudioClip tempClip;
		
		if(costumeCode == "CURRENT") {
			tempClip = Resources.Load<AudioClip>("Sound/Player/" + (isVal ? "Val/Val" : "Hue/Hue") + 0 + "Taunt");
		} 
		else {
			if(costumeCode == "SPST"){
				costumeCode = "STUR";
			}	
			tempClip = Resources.Load<AudioClip>("Sound/Player/" + costumeCode + "/" + costumeCode + "Taunt");
		}
		
		// Unlike Play, the taunt keeps pitch 1 and is not kept across scene loads, and its source
		// is returned; the object is destroyed 0.1 s after the clip length, so the reference is
		// only usable until then. A missing clip returns null.
		if(tempClip != null) {
			GameObject tauntHolder = new GameObject();
			tauntHolder.AddComponent<AudioSource>();
			AudioSource tauntSource = tauntHolder.GetComponent<AudioSource>();
			tauntSource.loop = false;
			tauntSource.clip = tempClip;
			tauntSource.volume = playerVol;
			tauntSource.spatialBlend = 0.0f;
			tauntSource.Play();
			Object.Destroy(tauntHolder, tempClip.length + 0.1f);
			return tauntSource;
		}
		
		return null;		
	}
	
	public static AudioClip GetClip(string newClip) {
		return Resources.Load<AudioClip>("Sound/" + newClip);
	}
	
	/// <summary>
	/// Priorities 0 to 6 pick a combat clip played at random pitch 0.9–1.1; any other value plays
	/// PunchMiss at pitch 1.
	/// </summary>
	public static bool PlayCombat(int priority = 0) {
		if(priority == 0) {
			return Play("Player/Combat/PunchMiss", true, -0.1f);
		}
		else if(priority == 1) {
			return Play("Player/Combat/PunchMiss", true, -0.1f);
		}
		else if(priority == 2) {
			return Play("Player/Combat/GroundSmashWhoosh", true, -0.1f);
		}
		else if(priority == 3) {
			return Play("Player/Combat/HeadBashWhoosh", true, -0.1f);
		}
		else if(priority == 4) {
			return Play("Player/Combat/DashWhoosh", true, -0.1f);
		}		
		else if(priority == 5) {
			return Play("Player/Combat/GroundSmashImpact", true, -0.1f);
		}
		else if(priority == 6) {
			return Play("Player/Combat/GroundSmashFlips", true, -0.1f);
		}
		else {
			return Play("Player/Combat/PunchMiss", true);
		}
	}
	
	public static bool PlayMenuScroll(int dir = 2) {
		// Pitch is 0.9 + 0.05 * dir: the default 2 gives 1.0, 0 gives 0.9 and 4 gives 1.1.
		return Play("GUI/MenuScroll", false, 0.9f + (0.05f * dir));
	}

	private static void PlayPitched(AudioClip tempClip, bool isPlayer, float pitch) {
		if(pitch < 0) {
			pitch = Random.Range(1 - Mathf.Abs(pitch), 1 + Mathf.Abs(pitch));
		}
		
		// This local GameObject only shares its name with the static clip array; the field is not
		// touched here.
		GameObject soundHolder = new GameObject();
		// DontDestroyOnLoad lets a sound started just before a scene change keep playing into the
		// next scene.
		Object.DontDestroyOnLoad(soundHolder);
        soundHolder.AddComponent<AudioSource>();
		AudioSource tempPlayer = soundHolder.GetComponent<AudioSource>();
		tempPlayer.loop = false;
		tempPlayer.pitch = pitch;
		tempPlayer.clip = tempClip;
		tempPlayer.volume = isPlayer ? playerVol : sfxVol;
		tempPlayer.spatialBlend = 0.0f;
		tempPlayer.Play();
		// Playback time scales inversely with pitch, so the lifetime is clip length / pitch plus
		// 0.1 s: a 2 s clip at pitch 0.8 lives 2.6 s.
		Object.Destroy(soundHolder, tempClip.length / pitch + 0.1f);
	}
	
	private static void InitAsyncLoader() {
	}
	
	// use this function to set the number of random cybervoices available at random for each sound effect
	private static int GetNumRand(string newClip, string costumeCode) {
		// Each costume block returns only for DoubleJump, Hit, Jump or Select; any other clip name
		// falls through the remaining blocks to 0, as does an unknown code. An entry of 0 makes
		// PlayVoice skip that sound for that costume, and an entry of 1 still appends the suffix
		// "1".
		if(costumeCode == "ARID") {
			if(newClip == "DoubleJump") return 2;
			if(newClip == "Hit") return 3;
			if(newClip == "Jump") return 1;
			if(newClip == "Select") return 1;
		}
		if(costumeCode == "CHAR") {
			if(newClip == "DoubleJump") return 2;
			if(newClip == "Hit") return 1;
			if(newClip == "Jump") return 2;
			if(newClip == "Select") return 2;
		}
		if(costumeCode == "CLON") {
			if(newClip == "DoubleJump") return 0;
			if(newClip == "Hit") return 0;
			if(newClip == "Jump") return 1;
			if(newClip == "Select") return 2;
		}
		if(costumeCode == "CMDG") {
			if(newClip == "DoubleJump") return 1;
			if(newClip == "Hit") return 2;
			if(newClip == "Jump") return 2;
			if(newClip == "Select") return 3;
		}
		if(costumeCode == "CMDV") {
			if(newClip == "DoubleJump") return 1;
			if(newClip == "Hit") return 2;
			if(newClip == "Jump") return 2;
			if(newClip == "Select") return 3;
		}
		if(costumeCode == "GNVT") {
			if(newClip == "DoubleJump") return 1;
			if(newClip == "Hit") return 1;
			if(newClip == "Jump") return 1;
			if(newClip == "Select") return 1;
		}
		if(costumeCode == "HPLD") {
			if(newClip == "DoubleJump") return 1;
			if(newClip == "Hit") return 0;
			if(newClip == "Jump") return 1;
			if(newClip == "Select") return 1;
		}
		if(costumeCode == "JUAN") {
			if(newClip == "DoubleJump") return 3;
			if(newClip == "Hit") return 3;
			if(newClip == "Jump") return 3;
			if(newClip == "Select") return 1;
		}
		if(costumeCode == "LILC") {
			if(newClip == "DoubleJump") return 2;
			if(newClip == "Hit") return 3;
			if(newClip == "Jump") return 2;
			if(newClip == "Select") return 2;
		}
		if(costumeCode == "MTMD") {
			if(newClip == "DoubleJump") return 1;
			if(newClip == "Hit") return 1;
			if(newClip == "Jump") return 1;
			if(newClip == "Select") return 1;
		}
		if(costumeCode == "RUST") {
			if(newClip == "DoubleJump") return 1;
			if(newClip == "Hit") return 1;
			if(newClip == "Jump") return 1;
			if(newClip == "Select") return 1;
		}
		if(costumeCode == "SHNT") {
			if(newClip == "DoubleJump") return 2;
			if(newClip == "Hit") return 3;
			if(newClip == "Jump") return 2;
			if(newClip == "Select") return 2;
		}
		if(costumeCode == "SHVL") {
			if(newClip == "DoubleJump") return 1;
			if(newClip == "Hit") return 2;
			if(newClip == "Jump") return 1;
			if(newClip == "Select") return 2;
		}
		if(costumeCode == "SKIT") {
			if(newClip == "DoubleJump") return 1;
			if(newClip == "Hit") return 3;
			if(newClip == "Jump") return 1;
			if(newClip == "Select") return 2;
		}
		if(costumeCode == "SPBL") {
			if(newClip == "DoubleJump") return 2;
			if(newClip == "Hit") return 2;
			if(newClip == "Jump") return 3;
			if(newClip == "Select") return 1;
		}
		if(costumeCode == "STUR") {
			if(newClip == "DoubleJump") return 3;
			if(newClip == "Hit") return 3;
			if(newClip == "Jump") return 3;
			if(newClip == "Select") return 1;
		}
		if(costumeCode == "TESL") {
			if(newClip == "DoubleJump") return 2;
			if(newClip == "Hit") return 1;
			if(newClip == "Jump") return 2;
			if(newClip == "Select") return 2;
		}
		if(costumeCode == "TOST") {
			if(newClip == "DoubleJump") return 3;
			if(newClip == "Hit") return 3;
			if(newClip == "Jump") return 3;
			if(newClip == "Select") return 1;
		}
		if(costumeCode == "UNTY") {
			if(newClip == "DoubleJump") return 3;
			if(newClip == "Hit") return 3;
			if(newClip == "Jump") return 3;
			if(newClip == "Select") return 2;
		}
		if(costumeCode == "XEOD") {
			if(newClip == "DoubleJump") return 1;
			if(newClip == "Hit") return 2;
			if(newClip == "Jump") return 1;
			if(newClip == "Select") return 1;
		}
		return 0;
	}
}
