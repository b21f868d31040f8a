using System;
using UnityEngine;

namespace GarveRex.Models
{
    /// <summary>
    /// The chair style of the avatars inside a subregion (the object holding the subregion).
    /// </summary>
    [Serializable]
    public class ChairStyleInfo
    {
        public GameObject subRegion;
        public int chairStyleType;
    }
}
