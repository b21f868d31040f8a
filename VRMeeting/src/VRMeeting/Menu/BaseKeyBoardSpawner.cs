using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Opens the shared in-room keyboard at this object for the menu it belongs to, and closes it
    /// again while it is still this spawner's.
    /// </summary>
    public class BaseKeyBoardSpawner : MonoBehaviour
    {
        [SerializeField]
        private MultiLanguageKeyboardBaseController keyboardPrefab = default(MultiLanguageKeyboardBaseController);

        public void CreateOrReOpenInRoomKeyboard(Action<MultiLanguageKeyboardBaseController.KeyType, string> inKeyPressedCallback, CurrentKeyboardPlace inPlace)
        {
            MultiLanguageKeyboardManager tempKeyboardManager = ManagerComponent<MultiLanguageKeyboardManager>.Instance;
            tempKeyboardManager.OpenKeyboard(this, keyboardPrefab, inPlace);
            tempKeyboardManager.SetKeyPressedCallback(inKeyPressedCallback);
        }

        public void CloseInRoomKeyboard()
        {
            if (IsCurrentKeyboardUsed())
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard();
            }
        }

        /// <summary>
        /// Whether the keyboard is this spawner's and shown.
        /// </summary>
        public bool IsKeyboardEnabled()
        {
            return IsCurrentKeyboardUsed() && ManagerComponent<MultiLanguageKeyboardManager>.Instance.IsCurrentKeyboardVisible();
        }

        public bool IsCurrentKeyboardUsed()
        {
            MultiLanguageKeyboardManager tempKeyboardManager = ManagerComponent<MultiLanguageKeyboardManager>.Instance;
            return null != tempKeyboardManager && tempKeyboardManager.IsKeyboardUser(this);
        }
    }
}
