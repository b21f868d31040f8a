using UnityEngine;
using VRMeeting.AI;

namespace VRMeeting.Assistant
{
    /// <summary>
    /// A custom scene's assistant spot: which NPC guides there and where it stands.
    /// </summary>
    public class AssistantNpcSettings : MonoBehaviour
    {
        public string NpcId = "";
        public Vector3 GuidePosition;
        public Vector3 GuideRotation;
        public AssistantManager.NpcCharacterType NpcCharacterType;
    }
}
