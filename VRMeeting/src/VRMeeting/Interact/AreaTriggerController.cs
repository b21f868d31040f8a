using CommonComponent;
using UnityEngine;

namespace VRMeeting.Interact
{
    /// <summary>
    /// Runs its reactions when the user's headset enters its radius (measured on the floor), and
    /// undoes them on leaving unless keepActiveWhenGoOutside. Checks start once SetInit is called.
    /// </summary>
    public class AreaTriggerController : TriggerControllerBase
    {
        public bool keepActiveWhenGoOutside = false;

        private float radius = 0f;
        private bool isInit = false;
        private bool isInside = false;

        public void SetRadius(float inRadius)
        {
            radius = inRadius;
        }

        public void SetInit()
        {
            isInit = true;
        }

        private void Update()
        {
            if (!isInit)
            {
                return;
            }
            Vector3 headPosition = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            bool inside = Vector2.Distance(new Vector2(headPosition.x, headPosition.z), new Vector2(transform.position.x, transform.position.z)) <= radius;
            if (inside == isInside)
            {
                return;
            }
            isInside = inside;
            Debug.Log("[AreaTriggerController][Update] " + id + ", inside: " + inside);
            if (inside || !keepActiveWhenGoOutside)
            {
                RunReactions(!inside);
            }
        }
    }
}
