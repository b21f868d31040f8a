using System;
using UnityEngine;

namespace GarveRex.Scripts
{
    /// <summary>
    /// Set on a minimap marker by the scene: the map's area and its floors (height ranges).
    /// </summary>
    public class MiniMapFloorDrawer : MonoBehaviour
    {
        [Serializable]
        public class Floor
        {
            public string FloorName;
            public float MinY;
            public float MaxY;
        }

        public float minX;
        public float maxX;
        public float minZ;
        public float maxZ;
        public Floor[] floors = new Floor[0];
    }
}
