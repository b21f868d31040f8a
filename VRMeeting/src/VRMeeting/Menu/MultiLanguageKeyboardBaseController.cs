using System;
using CommonComponent;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The in-room keyboard. Each InteractButton under it is a key named after what it types (a
    /// character, or "Space") or after its KeyType (ENTER, BACKSPACE, OUTPUT, ...). A pressed key goes
    /// to the keyboard manager, which keeps the typed text and tells the keyboard's current user.
    /// </summary>
    public class MultiLanguageKeyboardBaseController : MonoBehaviour
    {
        public enum KeyType
        {
            CHARACTER,
            OUTPUT,
            ENTER,
            BACKSPACE,
            DELETE,
            LEFTARROW,
            RIGHTARROW,
            ESC
        }

        private void Awake()
        {
            foreach (InteractButton keyButton in GetComponentsInChildren<InteractButton>(true))
            {
                string keyName = keyButton.name;
                keyButton.onClick.AddListener(() => OnKeyClick(keyName));
            }
        }

        private void OnKeyClick(string inKeyName)
        {
            if (Enum.IsDefined(typeof(KeyType), inKeyName))
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.OnKeyPressed((KeyType)Enum.Parse(typeof(KeyType), inKeyName), string.Empty);
            }
            else
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.OnKeyPressed(KeyType.CHARACTER, inKeyName == "Space" ? " " : inKeyName);
            }
        }
    }
}
