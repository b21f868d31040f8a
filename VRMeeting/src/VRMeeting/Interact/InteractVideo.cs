/*
 * Starts or stops a video player as a trigger or timeline reaction.
 */
using UnityEngine;
using UnityEngine.Video;

namespace VRMeeting.Interact
{
    /// <summary>
    /// Plays or stops a video player.
    /// </summary>
    public class InteractVideo : InteractReactionBase
    {
        private VideoPlayer videoPlayer = null;

        public void SetupSource(VideoPlayer inVideoPlayer)
        {
            videoPlayer = inVideoPlayer;
        }

        /// <summary>
        /// SetupSource must run first; true calls Play and false calls Stop, which returns the
        /// video to its start rather than pausing it.
        /// </summary>
        public override void Execute(bool execute)
        {
            Debug.Log("[InteractVideo][Execute] " + id + ": " + execute);
            if (execute)
            {
                videoPlayer.Play();
            }
            else
            {
                videoPlayer.Stop();
            }
        }
    }
}
