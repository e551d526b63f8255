/*
 * While recording is on, each frame takes the root-mean-square loudness of the latest window of
 * the microphone clip and turns it into a log scale that getDbScale returns.
 */
using UnityEngine;

public class MicInput : MonoBehaviour {
	private int sampleRate = 44100;
	public bool recording;
	private int clipLength = 2;
	private AudioClip clip;
	
	float analysisWindow = 0.2f;
	
	private float[] samples;
	
	float dbScale;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (recording)
		{
			int readHeadPosition = Microphone.GetPosition (null);
			if (readHeadPosition < samples.Length)
			{
				readHeadPosition = readHeadPosition + clipLength * sampleRate;
			}
			
			clip.GetData(samples, readHeadPosition - samples.Length);
			float level = 0;
			foreach (float sample in samples)
			{
				level += sample * sample;
			}
			
			level = Mathf.Sqrt(level / samples.Length); 
			
			// Maps RMS 1 to 1, 0.1 to 0.5 and 0.01 to 0.
			dbScale = 0.5f*(2 + Mathf.Log10 (level));
		}
	}
	
	void CheckSampleRate ()
	{
		int MinFreq;
		int MaxFreq;
		Microphone.GetDeviceCaps ("", out MinFreq, out MaxFreq);
		if (MinFreq > 0 && MaxFreq > 0)
		{
			sampleRate = Mathf.Clamp (sampleRate, MinFreq, MaxFreq);
		}
	}

	public float getDbScale ()
	{
		return dbScale;
	}
}
