/*
 * Opens an in-room keyboard for a virtual desktop content window and, in remote desktop mode,
 * turns its key events into RemoteDesktopManager actions. Clicking the button creates or reopens
 * the keyboard and focuses the desktop menu. A focus callback, registered on the first successful
 * open, closes the keyboard when the menu loses focus. Typed text is sent as one string and the
 * input is then cleared, while delete, enter, the arrows and escape become single key clicks.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Menu;
using VRMeeting.RemoteDesktop;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.Menu.InteractionMenu;

public class VirtualDesktopKeyboardControl : MonoBehaviour
{
    [SerializeField] private InteractButton keyboardBtn;
    [SerializeField] private BaseKeyBoardSpawner keyboardSpawner;
    [SerializeField] private PDSContentWindowVirtualDesktopMenuController virtualDesktopMenuController;

    /// <summary>
    /// Keeps OnFocusCallback from being registered again on later keyboard opens.
    /// </summary>
    private bool isRegisterCallback;
    /// <summary>
    /// Set from outside through SetIsUseRemoteDesktop; while false, key presses are dropped.
    /// </summary>
    private bool isUseRemoteDesktop;

    public void SetIsUseRemoteDesktop(bool isUseRemoteDesktop)
    {
        Debug.Log(string.Format("[VirtualDesktopKeyboardControl::SetIsUseRemoteDesktop] {0}", isUseRemoteDesktop));
        this.isUseRemoteDesktop = isUseRemoteDesktop;
    }
    
    private void Awake()
    {
        if (VRSystem.instance.IsNonVRMode && keyboardBtn != null) // 非VR不顯示button
        {
            keyboardBtn.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        // Closes the keyboard together with this component so it is not left open.
        keyboardSpawner.CloseInRoomKeyboard();
    }

    public void DisableKeyboardBtn()
    {
        keyboardSpawner.CloseInRoomKeyboard();
        keyboardBtn.SetBtnEnable(false);
    }

    public void OnKeyBoardBtnClicked()
    {
        Debug.Log("[VirtualDesktopKeyboardControl::OnKeyboardBtnClicked]");
        CreatOrOpenKeyboard();
        virtualDesktopMenuController.OnBtnClickToMakeFocus();
    }

    private void CreatOrOpenKeyboard()
    {
        // If no MultiLanguageKeyboardManager exists, nothing opens and the focus callback stays
        // unregistered.
        MultiKeyboardTransHandler.Reset();
        MultiLanguageKeyboardManager keyboardManager = ManagerComponent<MultiLanguageKeyboardManager>.Instance;
        if (keyboardManager == null)
        {
            Debug.Log("[VirtualDesktopKeyboardControl][CreatOrOpenKeyboard] keyboardManager NULL, return");
            return;
        }
        keyboardManager.SetPrivate(false);
        keyboardSpawner.CreateOrReOpenInRoomKeyboard(OnKeyPress, CurrentKeyboardPlace.VirtualDesktop);
        if (false == isRegisterCallback)
        {
            virtualDesktopMenuController.RegisterSetFocusCallback(OnFocusCallback);
            isRegisterCallback = true;
        }
    }
    
    private void OnFocusCallback(bool isFocus)
    {
        // Only a loss of focus closes the keyboard; regaining focus does not reopen it.
        if (keyboardSpawner.IsKeyboardEnabled() && !isFocus)
        {
            keyboardSpawner.CloseInRoomKeyboard();
        }
    }


    public void ClearInputString()
    {
        MultiLanguageKeyboardManager keyboardManager = ManagerComponent<MultiLanguageKeyboardManager>.Instance;
        if (keyboardManager == null)
        {
            Debug.Log("[VirtualDesktopKeyboardControl][ClearInputString] keyboardManager NULL, return");
            return;
        }
        // The input is cleared only when the spawner's current keyboard is in use.
        if (keyboardSpawner.IsCurrentKeyboardUsed())
        {
            keyboardManager.ClearInputString();
        }
    }

    private void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
    {
        // Key types other than the ones handled below are ignored.
        if (isUseRemoteDesktop)
        {
            RemoteDesktopManager remoteDesktopManager = RemoteDesktopManager.instance;
            if (remoteDesktopManager == null)
            {
                Debug.LogError("[VirtualDesktopKeyboardControl][OnKeyPress] RemoteDesktopManager.instance NULL, return");
                return;
            }
            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT)
            {
                remoteDesktopManager.TypeStringAction(text);
                ClearInputString();
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.DELETE)
            {
                remoteDesktopManager.KeyboardAction("backspace", "click");
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                remoteDesktopManager.KeyboardAction("enter", "click");
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.LEFTARROW)
            {
                remoteDesktopManager.KeyboardAction("left", "click");
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.RIGHTARROW)
            {
                remoteDesktopManager.KeyboardAction("right", "click");
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.ESC)
            {
                remoteDesktopManager.KeyboardAction("escape", "click");
            }
        }
        else
        {
            return;
        } 
    }
}
