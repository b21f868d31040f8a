/*
 * ShowObject reaction on theObject; TimeLineShowObject adds a start time in seconds.
 */
using System;
using UnityEngine;

namespace GarveRex.Models
{
    [Serializable]
    public class ShowObject : InteractReaction
    {
        public GameObject theObject;
    }
}
