using UnityEngine;
using System.Collections.Generic;
using GarveRex.Models;

namespace GarveRex.Events
{
    /// <summary>
    /// Raised for a table marker with its chairs.
    /// </summary>
    public class AddSeat
    {
        public readonly GameObject theGameobject;
        public readonly List<SeatInfo> listSeat;

        public AddSeat(GameObject go, List<SeatInfo> seatList)
        {
            this.theGameobject = go;
            this.listSeat = seatList;
        }
    }
}
