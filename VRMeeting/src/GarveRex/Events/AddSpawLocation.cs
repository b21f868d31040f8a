using UnityEngine;
using System.Collections.Generic;
using GarveRex.Models;

namespace GarveRex.Events
{
    /// <summary>
    /// Raised for a spawn location marker with its spawn points.
    /// </summary>
    public class AddSpawLocation
    {
        public readonly GameObject theGameobject;
        public readonly List<SpawInfo> listSpawInfo;

        public AddSpawLocation(GameObject go, List<SpawInfo> spawInfoList)
        {
            this.theGameobject = go;
            this.listSpawInfo = spawInfoList;
        }
    }
}
