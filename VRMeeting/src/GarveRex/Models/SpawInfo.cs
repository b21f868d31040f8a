using System;
using UnityEngine;

namespace GarveRex.Models
{
    /// <summary>
    /// A spawn point of a spawn location marker: its object's pose and the radius around it.
    /// </summary>
    [Serializable]
    public class SpawInfo
    {
        public GameObject go;
        public float radius;
    }
}
