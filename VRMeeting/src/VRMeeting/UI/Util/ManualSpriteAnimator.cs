using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.UI.Util
{
    /// <summary>
    /// Loops a sprite sequence on an Image at a fixed frame rate, stepped by hand in Update; Play
    /// restarts it from the first frame.
    /// </summary>
    public class ManualSpriteAnimator : MonoBehaviour
    {
        [SerializeField]
        private Image targetImage = default(Image);
        [SerializeField]
        private Sprite[] sprites = new Sprite[0];
        [SerializeField]
        private float framesPerSecond = 12f;

        private bool isPlaying;
        private float playTime;

        public void Play()
        {
            isPlaying = true;
            playTime = 0f;
            ShowCurrentFrame();
        }

        private void Update()
        {
            if (isPlaying)
            {
                playTime += Time.deltaTime;
                ShowCurrentFrame();
            }
        }

        private void ShowCurrentFrame()
        {
            if (sprites.Length > 0)
            {
                targetImage.sprite = sprites[(int)(playTime * framesPerSecond) % sprites.Length];
            }
        }
    }
}
