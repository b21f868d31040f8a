// Stand-in for UnityEngine.Microphone: records the host's microphone (StandIn.MicrophoneDevice) into
// the clip that Start returns, one sample per 1/frequency second of frame time, as a ring buffer when
// it loops; the samples up to now are written when the write position is asked for.
namespace UnityEngine
{
    public static class Microphone
    {
        private static AudioClip s_Clip;
        private static bool s_Loop;
        private static float s_StartTime;
        private static long s_Written;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            s_Clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            s_Clip.m_Data = new float[s_Clip.samples];
            s_Loop = loop;
            s_StartTime = Time.time;
            s_Written = 0;
            return s_Clip;
        }

        public static void End(string deviceName) => s_Clip = null;

        public static int GetPosition(string deviceName)
        {
            if (s_Clip == null)
            {
                return 0;
            }
            long now = (long)((Time.time - s_StartTime) * s_Clip.frequency);
            for (; s_Written < now && (s_Loop || s_Written < s_Clip.samples); s_Written++)
            {
                s_Clip.m_Data[s_Written % s_Clip.samples] = StandIn.MicrophoneDevice.SampleAt(s_StartTime + (double)s_Written / s_Clip.frequency);
            }
            return (int)(s_Written % s_Clip.samples);
        }
    }
}
