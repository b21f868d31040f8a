using UnityEngine;
using VRMeeting.Teleport;

namespace VRMeeting.Table
{
    /// <summary>
    /// A meeting table and its seats. A custom shape and size keep the seats where they were placed.
    /// </summary>
    public class Table : MonoBehaviour
    {
        public bool isCustomShapeAndSize = false;
        public TeleportableSeat[] seats = new TeleportableSeat[0];

        public void ForceSetShapeAndSizeToCustom()
        {
            isCustomShapeAndSize = true;
        }

        public void AssignSeats(TeleportableSeat[] inSeats)
        {
            seats = inSeats;
        }

        /// <summary>
        /// Orders the assigned seats by seat index, so seats[i] is the i-th seat around the table.
        /// </summary>
        public void SetupSeats()
        {
            System.Array.Sort(seats, (a, b) => a.SeatIndex.CompareTo(b.SeatIndex));
            Debug.Log("[Table][SetupSeats] " + name + ": " + seats.Length + " seats, custom: " + isCustomShapeAndSize);
        }
    }
}
