/*
 * CloseWeb reaction on webObject; TimeLineCloseWeb adds a start time in seconds.
 */
using System;
using UnityEngine;

namespace GarveRex.Models
{
    [Serializable]
    public class CloseWeb : InteractReaction
    {
        public GameObject webObject;
    }
}
