/*
 * PlayAnimatior reaction: animator, default and play state names; TimeLinePlayAnimatior adds
 * startTime.
 */
using System;
using UnityEngine;

namespace GarveRex.Models
{
    [Serializable]
    public class PlayAnimatior : InteractReaction
    {
        public Animator animator;
        public string stateDefault;
        public string statePlay;
    }
}
