/*
 * Static front for music playback that lazily creates one MusicPlayer from a Resources prefab,
 * kept across scene loads, and forwards play, pause and stop to it. Volume and pitch are stored
 * here, so a player created later picks them up in its Awake.
 */
using UnityEngine;

public static class MusicManager {

	private static MusicPlayer musicPlayer;

	private static float volume = 1;
	private static float pitch = 1;

    public static bool GetIsPlaying() {
		return musicPlayer != null && musicPlayer.source.isPlaying;
	}

	/// <summary>
	/// A name containing "Intro" is cut at that word, and a playing clip whose name equals or
	/// contains the rest counts as the same song, so its Loop clip also matches.
	/// </summary>
	public static bool GetIsPlaying(string newSong)
	{
		if (GetIsPlaying ())
		{
			if (newSong.Contains ("Intro"))
			{
				newSong = newSong.Substring(0, newSong.IndexOf ("Intro"));
			}
			
			if (musicPlayer.source.clip.name == newSong || musicPlayer.source.clip.name.Contains (newSong))
			{
				return true;
			}
		}
		
		return false;
	}
	
	public static string GetWhatIsPlaying ()
	{
		if (musicPlayer != null && GetIsPlaying ())
		{
			return musicPlayer.source.clip.name;
		}
		return "";
	}

	public static void Play(string newSong, bool playNow = true, float crossFade = 0, bool matchTime = false) {

        AudioClip tempClip = Resources.Load<AudioClip> ("Music/"+newSong);
		
		if (tempClip != null)
		{
			Play (tempClip, playNow, crossFade, matchTime);
		}
		
		// For an intro, the clip named with "Loop" in place of "Intro" and what follows it is
		// queued to play next; "TitleIntro" queues "TitleLoop".
		if (newSong.Contains ("Intro"))
		{
			tempClip = Resources.Load<AudioClip> ("Music/"+newSong.Substring(0, newSong.IndexOf ("Intro"))+"Loop");
			if (tempClip != null)
			{
				Play (tempClip, false);		
			}
		}
	}

	public static void Play(AudioClip tempClip, bool playNow = true, float crossFade = 0, bool matchTime = false) {
		if (musicPlayer == null)
		{
			musicPlayer = InitPlayer();
		}

		musicPlayer.Play(tempClip, playNow, crossFade, matchTime);
	}

	public static void SetVolume(float newVolume) {
		volume = newVolume;
		if (musicPlayer != null) {
			musicPlayer.source.volume = volume;
		}
	}

	public static void SetPitch(float newPitch) {
		pitch = newPitch;
		if (musicPlayer != null) {
			musicPlayer.source.pitch = pitch;
		}
	}

	public static float GetVolume()
	{
		return volume;
	}

	public static float GetPitch()
	{
		return pitch;
	}

	public static void Stop() {
		if (musicPlayer != null)
		{
			musicPlayer.Stop();
		}
	}

	public static void Pause(bool pause)
	{
		if (musicPlayer != null)
		{
			musicPlayer.Pause(pause);
		}
	}

	private static MusicPlayer InitPlayer() {
		GameObject playerObject = MonoBehaviour.Instantiate(Resources.Load<GameObject> ("Music/_MusicPlayer"));
		MonoBehaviour.DontDestroyOnLoad(playerObject);
		return playerObject.GetComponent<MusicPlayer>();
	}
}
