/*
 * HideObject reaction on theObject; TimeLineHideObject adds a start time in seconds.
 */
using System;
using UnityEngine;

namespace GarveRex.Models
{
    [Serializable]
    public class HideObject : InteractReaction
    {
        public GameObject theObject;
    }
}
