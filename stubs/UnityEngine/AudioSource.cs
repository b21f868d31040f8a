// Stand-in for UnityEngine.AudioSource and AudioClip: state only (nothing is heard); a clip plays for
// its length from Play until Stop. Only a microphone recording (UnityEngine.Microphone) holds samples.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        private float m_PlayStartTime = float.NegativeInfinity;

        public bool isPlaying => clip != null && Time.time < m_PlayStartTime + clip.length;

        public void Play() => m_PlayStartTime = Time.time;

        public void Stop() => m_PlayStartTime = float.NegativeInfinity;
    }

    public class AudioClip : Object
    {
        [SerializeField]
        private float m_Length = 0f;

        internal float[] m_Data;

        public float length => m_Length;

        public int frequency { get; private set; }

        public int samples { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Length = (float)lengthSamples / frequency, frequency = frequency, samples = lengthSamples };
        }

        /// <summary>Copies samples from offsetSamples on, wrapping round the clip's end.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = m_Data == null ? 0f : m_Data[(offsetSamples + i) % m_Data.Length];
            }
            return true;
        }
    }
}
