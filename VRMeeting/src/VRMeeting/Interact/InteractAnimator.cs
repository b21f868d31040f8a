using UnityEngine;

namespace VRMeeting.Interact
{
    /// <summary>
    /// Plays an animator's play state, or its default state to stop. The stop reaction shares this
    /// component and passes no play state, so an empty one keeps the state set before.
    /// </summary>
    public class InteractAnimator : InteractReactionBase
    {
        private Animator animator = null;
        private string stateDefault = "";
        private string statePlay = "";

        public void SetupSource(Animator inAnimator, string inStateDefault, string inStatePlay)
        {
            animator = inAnimator;
            stateDefault = inStateDefault;
            if (!string.IsNullOrEmpty(inStatePlay))
            {
                statePlay = inStatePlay;
            }
        }

        public override void Execute(bool execute)
        {
            Debug.Log("[InteractAnimator][Execute] " + id + ": " + execute);
            animator.Play(execute ? statePlay : stateDefault);
        }
    }
}
