using UnityEngine;

namespace PelmeLix
{
    /// <summary>
    /// Blowing into the microphone, as InputManager measures it: the audio source it listens to, the spectrum
    /// bins where its four bands cross over, each band's gain, and the bands' running levels.
    /// </summary>
    public struct BlowData
    {
        // The spectrum read each time (a power of two, more bins than the last crossover)
        public static float[] freqData = new float[1024];
        // Each band's eased level
        public static float[] output = new float[4];
        public static float masterGain = 1f;

        public AudioSource as_blow;
        public int[] crossovers;
        public float[] bandGain;
        public float[] band;

        // Levels move towards a band's new amplitude at these rates, rising and falling
        public bool easeAmplitude;
        public float climbRate;
        public float fallRate;

        public void SetBlowData(AudioSource _audioSource, int[] _crossovers, float[] _bandGain, float[] _band)
        {
            as_blow = _audioSource;
            crossovers = _crossovers;
            bandGain = _bandGain;
            band = _band;

            easeAmplitude = true;
            climbRate = 1f;
            fallRate = 0.5f;

            as_blow.loop = true;
            as_blow.Play();
        }
    }
}
