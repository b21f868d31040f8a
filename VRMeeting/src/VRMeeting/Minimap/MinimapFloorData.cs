using System;
using UnityEngine;

namespace VRMeeting.Minimap
{
    /// <summary>
    /// The minimap's area of the room and its floors (height ranges).
    /// </summary>
    public class MinimapFloorData : MonoBehaviour
    {
        [Serializable]
        public class FloorData
        {
            public string FloorName;
            public float MinY;
            public float MaxY;
        }

        public float MinX;
        public float MaxX;
        public float MinZ;
        public float MaxZ;
        public FloorData[] Floors = new FloorData[0];
    }
}
