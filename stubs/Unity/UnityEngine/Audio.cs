// Stand-in for UnityEngine's audio (Unity is not rebuilt here): nothing is heard; a source holds its clip and
// settings and plays for the clip's length of game time.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>A blank placeholder clip (a scene's missing audio): one second long.</summary>
        internal AudioClip() { }
        public float length { get; internal set; } = 1f;
    }

    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

    public class AudioSource : Behaviour
    {
        bool playing;
        float startTime, oneShotUntil = float.NegativeInfinity, vol = 1f;

        public AudioClip clip { get; set; }
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        /// <summary>Playback rate: a clip plays for length / |pitch| seconds.</summary>
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        static float Duration(AudioClip c, float pitch) => c == null ? 0f : c.length / Mathf.Max(Mathf.Abs(pitch), 1e-6f);

        /// <summary>Playing while the clip has not run its length of game time since Play (always, when looping), or a one-shot still sounds.</summary>
        public bool isPlaying =>
            (playing && clip != null && (loop || Time.time < startTime + Duration(clip, pitch))) || Time.time < oneShotUntil;

        public void Play() { playing = true; startTime = Time.time; }
        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot != null) oneShotUntil = Mathf.Max(oneShotUntil, Time.time + Duration(oneShot, pitch));
        }
        public void Stop() { playing = false; oneShotUntil = float.NegativeInfinity; }

        /// <summary>No sound is made here: the spectrum is silence.</summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) => Array.Clear(samples, 0, samples.Length);
    }

    /// <summary>The scene's ears (the main camera holds one); nothing is heard here.</summary>
    public class AudioListener : Behaviour { }
}
