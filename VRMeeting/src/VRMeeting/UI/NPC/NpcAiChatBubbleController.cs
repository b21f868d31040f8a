using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.UI.NPC
{
    /// <summary>
    /// One bubble of the AI chat panel: the NPC's layout (with the avatar head) or the user's, the
    /// chat text that grows as text is appended, and the time it was said.
    /// </summary>
    public class NpcAiChatBubbleController : MonoBehaviour
    {
        [SerializeField]
        GameObject npcBubbleRoot;
        [SerializeField]
        GameObject selfBubbleRoot;
        [SerializeField]
        TextMeshProUGUI chatText;
        [SerializeField]
        TextMeshProUGUI timeText;
        [SerializeField]
        Image avatarHeadImage;
        [SerializeField]
        Sprite npcAvatarHeadSprite;

        public void SelectChatBubble( bool inIsNpc )
        {
            npcBubbleRoot.SetActive( inIsNpc );
            selfBubbleRoot.SetActive( !inIsNpc );
        }

        public void AppendChatText( string inStr )
        {
            chatText.text += inStr;
        }

        public void UpdateTimeText( string inStr )
        {
            timeText.text = inStr;
        }

        public void UpdateAvatarHeadImage()
        {
            avatarHeadImage.sprite = npcAvatarHeadSprite;
        }
    }
}
