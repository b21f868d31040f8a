using System;
using UnityEngine;

namespace GarveRex.Models
{
    /// <summary>
    /// A chair of a seat marker and its seat index.
    /// </summary>
    [Serializable]
    public class SeatInfo
    {
        public GameObject seatObj;
        public float index;
    }
}
