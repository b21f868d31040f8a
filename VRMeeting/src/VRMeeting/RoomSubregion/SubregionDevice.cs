using UnityEngine;

namespace VRMeeting.RoomSubregion
{
    /// <summary>
    /// Present once in a room that has subregions; marks that the room is split into subregions.
    /// </summary>
    public class SubregionDevice : MonoBehaviour
    {
    }
}
