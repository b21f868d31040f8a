using UnityEngine;

namespace VRMeeting.RoomSubregion
{
    /// <summary>
    /// A subregion object of the scene, with the id the scene gives it.
    /// </summary>
    public class Subregion : MonoBehaviour, ISubregion
    {
        public string subregionId = "";

        public string SubregionId
        {
            get { return subregionId; }
        }
    }
}
