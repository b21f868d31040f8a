using System;
using System.Collections;
using UnityEngine;

namespace VRMeeting.Viverse.CustomScene
{
    /// <summary>
    /// The looks of a custom scene button: its normal, hover and pressed objects of the scene. A click
    /// (the InteractButton's onClick in the view) shows the pressed look for DelayTime seconds, then
    /// the normal look again.
    /// </summary>
    public class ViverseCustomSceneInteractButtonUiHelper : MonoBehaviour
    {
        public float DelayTime = 0f;

        protected GameObject normalButton = null;
        private GameObject hoverButton = null;
        private GameObject pressedButton = null;

        public void SetupInteractBtn(GameObject inNormal, GameObject inHover, GameObject inPressed)
        {
            normalButton = inNormal;
            hoverButton = inHover;
            pressedButton = inPressed;
        }

        public void OnClickBtn()
        {
            StartCoroutine(Press(null));
        }

        /// <summary>
        /// Shows the pressed look for DelayTime seconds, then the normal look, then runs inOnPressed.
        /// </summary>
        protected IEnumerator Press(Action inOnPressed)
        {
            SetLook(pressedButton);
            yield return new WaitForSeconds(DelayTime);
            SetLook(normalButton);
            inOnPressed?.Invoke();
        }

        /// <summary>
        /// Shows the given look (none for null) and hides the others.
        /// </summary>
        protected void SetLook(GameObject inLook)
        {
            foreach (GameObject look in new GameObject[] { normalButton, hoverButton, pressedButton })
            {
                if (look != null)
                {
                    look.SetActive(look == inLook);
                }
            }
        }
    }
}
