using System.Collections;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.Viverse.Portal
{
    /// <summary>
    /// A custom scene's direct link button: a click (the InteractButton's onClick in the view) opens
    /// its app package, else its URI, after DelayTime seconds.
    /// </summary>
    public class ViverseOpenSuperAppPortalUiHelper : MonoBehaviour
    {
        public float DelayTime = 0f;

        private CustomSceneDirectLinkData directLinkData = null;

        public void SetupCustomSceneDirectLinkData(CustomSceneDirectLinkData inData)
        {
            directLinkData = inData;
        }

        public void OnClickBtn()
        {
            StartCoroutine(OpenLink());
        }

        private IEnumerator OpenLink()
        {
            yield return new WaitForSeconds(DelayTime);
            Debug.Log("[ViverseOpenSuperAppPortalUiHelper][OpenLink] index: " + directLinkData.index);
            if (!string.IsNullOrEmpty(directLinkData.intentPackage))
            {
                // An app is opened by its package through an Android intent URI.
                Application.OpenURL("intent:#Intent;package=" + directLinkData.intentPackage + ";end");
            }
            else if (!string.IsNullOrEmpty(directLinkData.Uri))
            {
                Application.OpenURL(directLinkData.Uri);
            }
            else
            {
                Debug.LogError("[ViverseOpenSuperAppPortalUiHelper][OpenLink] no package or URI to open");
            }
        }
    }
}
