/*
 * Plays music through its AudioSource and an optional queue: clips queued with playNow false
 * follow one another in Update, and the last one loops. A cross-fade adds a second AudioSource
 * that fades in while the first fades out, then takes its place as source.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicPlayer : MonoBehaviour {
	public List<AudioClip> playList = new List<AudioClip>();

	public  AudioSource source;
	public bool LoopPlayList;
	private int lastSample;

	public AudioSource fadeSource;
	private float crossFadeTime;
	private float crossFadeTotal;

	void Awake() {
		source = GetComponent<AudioSource>();
		source.volume = MusicManager.GetVolume();
        source.pitch = MusicManager.GetPitch();
    }

	void Update() {
		if (crossFadeTotal > 0)
		{
			CrossFade ();
		}
		else if ((source.clip == null || source.timeSamples * 2 - lastSample >= source.clip.samples) && playList.Count > 0) {
			source.Stop();
			source.clip = playList[0];
			source.timeSamples = 0;
			source.Play();
			if (LoopPlayList) {
				playList.Add(playList[0]);
				playList.RemoveAt(0);
			}
			else {
				playList.RemoveAt(0);
			}
			if (playList.Count == 0) {
				source.loop = true;
			}
		}
		lastSample = source.timeSamples;
	}

	public void Play(AudioClip song, bool playNow = true, float crossFade = 0, bool matchTime = false) {
		if (playNow) {
			if (source.clip == null)
			{
				matchTime = false;
			}
			
			if (crossFade == 0)
			{
				float prevTime = 0;
				if (matchTime)
				{
					// matchTime keeps the relative position: halfway through the old clip starts a
					// 2000-sample song at 1000.
					prevTime = source.timeSamples/(source.clip.samples+0.0f);
				}
				
				source.Stop ();
				source.clip = song;
				source.timeSamples = 0;
				if (matchTime)
				{
					source.timeSamples = (Mathf.FloorToInt(prevTime * source.clip.samples))%source.clip.samples;
				}
				source.Play();
				playList.Clear();
			}
			else
			{
				// A fade still running drops the source it was fading in.
				if (crossFadeTotal > 0)
				{
					Destroy (fadeSource);
				}
				crossFadeTotal = crossFade;
				
				playList.Clear();
				fadeSource = gameObject.AddComponent<AudioSource>();
				fadeSource.clip = song;
				fadeSource.volume = 0;
				fadeSource.pitch = source.pitch;
				fadeSource.loop = true;
				fadeSource.spatialBlend = 0;
				
				if (matchTime)
				{
					fadeSource.timeSamples = (Mathf.FloorToInt(source.timeSamples/(source.clip.samples+0.0f) * fadeSource.clip.samples))%fadeSource.clip.samples;
				}
				fadeSource.Play ();
			}
		} else {
			playList.Add(song);
			// Looping is switched off so the current clip can end and let the queue take over.
			source.loop = false;
		}
	}

	public void Pause(bool pause)
	{
		if (pause)
		{
			source.Pause();
		}
		else
		{
			source.Play ();
		}
	}

	public void Stop() {
		source.Stop();
		lastSample = 0;
		playList.Clear();
	}
	
	private void CrossFade ()
	{
        float vol = MusicManager.GetVolume();

        // Both volumes follow the global volume from MusicManager; at the end the old source is
        // destroyed and the faded-in one, still looping, becomes source.
        float currTime = crossFadeTime/crossFadeTotal;
		source.volume = Mathf.Lerp(vol, 0, currTime);
		fadeSource.volume = Mathf.Lerp(0, vol, currTime);
		if (currTime < 1)
		{
			crossFadeTime += Time.deltaTime;
		}
		else
		{
			crossFadeTotal = 0;
			crossFadeTime = 0;
			Destroy (source);
			source = fadeSource;
			fadeSource = null;
        }
	}
}
