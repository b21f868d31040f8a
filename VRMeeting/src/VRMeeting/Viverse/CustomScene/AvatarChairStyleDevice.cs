using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.Viverse.CustomScene
{
    /// <summary>
    /// The chair styles of the room's avatars, one per region.
    /// </summary>
    public class AvatarChairStyleDevice : MonoBehaviour
    {
        public readonly List<CustomSceneAvatarChairStyleData> chairStyles = new List<CustomSceneAvatarChairStyleData>();

        public void AddChairStyle(CustomSceneAvatarChairStyleData[] inChairStyles)
        {
            Debug.Log("[AvatarChairStyleDevice][AddChairStyle] " + inChairStyles.Length);
            chairStyles.AddRange(inChairStyles);
        }
    }
}
