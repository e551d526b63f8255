// Engine stand-in (not Unity): audio clips and sources as data. Nothing is heard; a source reports playing
// from Play until Stop or Pause, and its position stays where it was set.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0;

        // A silent clip (for the host's placeholders, and Unity's way to make one in code).
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = Math.Max(0, lengthSamples), frequency = Math.Max(1, frequency) };

        // The clip holds silence.
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null) return false;
            Array.Clear(data, 0, data.Length);
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        bool m_Playing;
        public AudioClip clip
        {
            get => m_Clip;
            set { if (!ReferenceEquals(value, m_Clip)) { m_Clip = value; m_Playing = false; timeSamples = 0; } }
        }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public int timeSamples { get; set; }
        public bool isPlaying => m_Playing;

        public void Play() { if (m_Clip != null) m_Playing = true; }
        public void Stop() { m_Playing = false; timeSamples = 0; }
        public void Pause() => m_Playing = false;
        public void PlayOneShot(AudioClip clip) { }
    }

    public sealed class AudioHighPassFilter : Behaviour { }

    // No recording device: the read head stays at 0 and the device reports no frequency range.
    public sealed class Microphone
    {
        public static int GetPosition(string deviceName) => 0;
        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq) { minFreq = 0; maxFreq = 0; }
    }
}
