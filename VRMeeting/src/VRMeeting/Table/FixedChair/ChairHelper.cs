using UnityEngine;

namespace VRMeeting.Table.FixedChair
{
    /// <summary>
    /// A fixed chair of a table; its seat index links it to the teleport seat with the same index.
    /// </summary>
    public class ChairHelper : MonoBehaviour
    {
        public int SeatIndex;
    }
}
