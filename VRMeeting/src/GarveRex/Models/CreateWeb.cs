/*
 * CreateWeb reaction: url for webObject; TimeLineCreateWeb adds a start time.
 */
using System;
using UnityEngine;

namespace GarveRex.Models
{
    [Serializable]
    public class CreateWeb : InteractReaction
    {
        public GameObject webObject;
        public string url;
    }
}
