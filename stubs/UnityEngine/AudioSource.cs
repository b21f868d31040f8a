// Stand-in for UnityEngine.AudioSource and AudioClip: state only (nothing is heard); a clip plays for
// its length from Play until Stop.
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

        public float length => m_Length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Length = (float)lengthSamples / frequency };
        }
    }
}
