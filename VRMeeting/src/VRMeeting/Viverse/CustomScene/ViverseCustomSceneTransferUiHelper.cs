using CommonComponent;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.Viverse.CustomScene
{
    /// <summary>
    /// A custom scene's transfer button: a click (the InteractButton's onClick in the view) moves the
    /// user's camera rig to the destination after the press.
    /// </summary>
    public class ViverseCustomSceneTransferUiHelper : ViverseCustomSceneInteractButtonUiHelper
    {
        private CustomSceneTransferData transferData = null;

        public void Setup(CustomSceneTransferData inData)
        {
            transferData = inData;
        }

        public void OnClickTransferBtn()
        {
            StartCoroutine(Press(Transfer));
        }

        private void Transfer()
        {
            Debug.Log("[ViverseCustomSceneTransferUiHelper][Transfer] index: " + transferData.index);
            Transform rig = VRSystem.instance.CameraRigRoot.transform;
            rig.position = new Vector3(transferData.destPositionX, transferData.destPositionY, transferData.destPositionZ);
            rig.eulerAngles = new Vector3(transferData.destRotationX, transferData.destRotationY, transferData.destRotationZ);
        }
    }
}
