using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// Base of the per-hand controller managers, and home of the button and touchpad direction ids
    /// the input managers are queried with.
    /// </summary>
    public abstract class IControllerManager : MonoBehaviour
    {
        public enum ButtonId
        {
            APPLICATION_MENU,
            TRIGGER,
            GRIP,
            TOUCH_PAD
        }

        public enum TouchPadDirection
        {
            NONE,
            UP,
            DOWN,
            LEFT,
            RIGHT
        }
    }
}
