// Stand-in for UnityEngine.Video.VideoPlayer: state only (playing or not); nothing is decoded or shown.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }
}
