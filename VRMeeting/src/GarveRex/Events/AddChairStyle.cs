using UnityEngine;
using System.Collections.Generic;
using GarveRex.Models;

namespace GarveRex.Events
{
    /// <summary>
    /// Raised for a chair style marker: the default chair style and the styles of subregions.
    /// </summary>
    public class AddChairStyle
    {
        public readonly GameObject theGameobject;
        public readonly int defaultChairStyle;
        public readonly List<ChairStyleInfo> listChairStyle;

        public AddChairStyle(GameObject go, int defaultStyle, List<ChairStyleInfo> chairStyleList)
        {
            this.theGameobject = go;
            this.defaultChairStyle = defaultStyle;
            this.listChairStyle = chairStyleList;
        }
    }
}
