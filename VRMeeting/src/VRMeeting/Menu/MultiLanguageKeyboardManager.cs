using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The one in-room keyboard shared by the spawners that open it (chat panel, virtual desktop). It
    /// keeps the text typed for the current user and hands every key press to the callback set for
    /// it. A private keyboard's text is kept out of the log.
    /// </summary>
    public class MultiLanguageKeyboardManager : ManagerComponent<MultiLanguageKeyboardManager>
    {
        private MultiLanguageKeyboardBaseController currentKeyboard = null;
        private BaseKeyBoardSpawner currentKeyboardUser = null;
        private Action<MultiLanguageKeyboardBaseController.KeyType, string> keyPressedCallback = null;
        private KeyboardLanguageType currentKeyboardLanguageType = KeyboardLanguageType.ENGLISH;
        private string inputString = string.Empty;
        private bool isPrivate = false;

        public void SetPrivate(bool inIsPrivate)
        {
            isPrivate = inIsPrivate;
        }

        public void SetKeyboardLanguage(KeyboardLanguageType inLanguageType)
        {
            Debug.Log("[MultiLanguageKeyboardManager][SetKeyboardLanguage] " + inLanguageType.ToString());
            currentKeyboardLanguageType = inLanguageType;
            if (null != currentKeyboard)
            {
                currentKeyboard.gameObject.SetActive(currentKeyboardLanguageType != KeyboardLanguageType.VIEWER_CANVAS);
            }
        }

        public KeyboardLanguageType GetCurrentKeyboardLanguageType()
        {
            return currentKeyboardLanguageType;
        }

        public void SetKeyPressedCallback(Action<MultiLanguageKeyboardBaseController.KeyType, string> inCallback)
        {
            keyPressedCallback = inCallback;
        }

        public bool IsCurrentKeyboardVisible()
        {
            return null != currentKeyboard && currentKeyboard.gameObject.activeSelf;
        }

        public string GetText()
        {
            return inputString;
        }

        public void ClearInputString()
        {
            inputString = string.Empty;
        }

        public bool IsKeyboardUser(BaseKeyBoardSpawner inSpawner)
        {
            return null != currentKeyboard && currentKeyboardUser == inSpawner;
        }

        /// <summary>
        /// Creates the keyboard on first use, then shows it at the spawner. A new user starts with
        /// empty text.
        /// </summary>
        public void OpenKeyboard(BaseKeyBoardSpawner inSpawner, MultiLanguageKeyboardBaseController inKeyboardPrefab, CurrentKeyboardPlace inPlace)
        {
            Debug.Log("[MultiLanguageKeyboardManager][OpenKeyboard] place : " + inPlace.ToString() + ", spawner : " + inSpawner.name);
            if (null == currentKeyboard)
            {
                currentKeyboard = Instantiate(inKeyboardPrefab);
            }
            if (currentKeyboardUser != inSpawner)
            {
                currentKeyboardUser = inSpawner;
                inputString = string.Empty;
            }
            MultiKeyboardTransHandler.Place(currentKeyboard.transform, inSpawner.transform);
            currentKeyboard.gameObject.SetActive(currentKeyboardLanguageType != KeyboardLanguageType.VIEWER_CANVAS);
        }

        public void CloseKeyboard()
        {
            Debug.Log("[MultiLanguageKeyboardManager][CloseKeyboard]");
            currentKeyboard.gameObject.SetActive(false);
        }

        /// <summary>
        /// Called by the keyboard: characters add to the text, BACKSPACE and DELETE remove its last
        /// character, then the callback gets the key (OUTPUT with the whole text). ENTER ends the line,
        /// so the text starts over after it.
        /// </summary>
        public void OnKeyPressed(MultiLanguageKeyboardBaseController.KeyType inType, string inText)
        {
            switch (inType)
            {
                case MultiLanguageKeyboardBaseController.KeyType.CHARACTER:
                    inputString += inText;
                    break;
                case MultiLanguageKeyboardBaseController.KeyType.BACKSPACE:
                case MultiLanguageKeyboardBaseController.KeyType.DELETE:
                    if (inputString.Length > 0)
                    {
                        inputString = inputString.Substring(0, inputString.Length - 1);
                    }
                    break;
                case MultiLanguageKeyboardBaseController.KeyType.OUTPUT:
                    inText = inputString;
                    break;
            }
            Debug.Log("[MultiLanguageKeyboardManager][OnKeyPressed] type : " + inType.ToString() + (isPrivate ? "" : ", text : " + inputString));
            keyPressedCallback?.Invoke(inType, inText);
            if (inType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                inputString = string.Empty;
            }
        }
    }
}
