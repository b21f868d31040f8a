/*
 * PlayAudio reaction on audioSource; TimeLinePlayAudio adds a start time in seconds.
 */
using System;
using UnityEngine;

namespace GarveRex.Models
{
    [Serializable]
    public class PlayAudio : InteractReaction
    {
        public AudioSource audioSource;
    }
}
