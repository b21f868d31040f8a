/*
 * StopAudio reaction on audioSource; TimeLineStopAudio adds a start time in seconds.
 */
using System;
using UnityEngine;

namespace GarveRex.Models
{
    [Serializable]
    public class StopAudio : InteractReaction
    {
        public AudioSource audioSource;
    }
}
