/*
 * StopAnimatior reaction: animator and its default state name; TimeLineStopAnimatior adds
 * startTime.
 */
using System;
using UnityEngine;

namespace GarveRex.Models
{
    [Serializable]
    public class StopAnimatior : InteractReaction
    {
        public Animator animator;
        public string stateDefault;
    }
}
