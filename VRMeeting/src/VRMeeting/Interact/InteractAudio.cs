/*
 * Starts or stops an audio source as a trigger or timeline reaction.
 */
using UnityEngine;

namespace VRMeeting.Interact
{
    /// <summary>
    /// Plays or stops an audio source.
    /// </summary>
    public class InteractAudio : InteractReactionBase
    {
        private AudioSource audioSource = null;

        public void SetupSource(AudioSource inAudioSource)
        {
            audioSource = inAudioSource;
        }

        /// <summary>
        /// SetupSource must run first; true calls Play and false calls Stop, so the stop reaction
        /// rewinds rather than pauses.
        /// </summary>
        public override void Execute(bool execute)
        {
            Debug.Log("[InteractAudio][Execute] " + id + ": " + execute);
            if (execute)
            {
                audioSource.Play();
            }
            else
            {
                audioSource.Stop();
            }
        }
    }
}
