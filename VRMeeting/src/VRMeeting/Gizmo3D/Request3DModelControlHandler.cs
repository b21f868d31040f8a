/*
 * Moves a shared model's control owner to the player who asks for it. SetDevice must run before
 * any request arrives, because the handler finds models on that device and reads the
 * ModelControlHelper attached to it. ListenEvents and StopListeningEvents add and remove the one
 * handler on the event bus.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Menu;

namespace VRMeeting.Gizmo3D
{
    /// <summary>
    /// Hands the control of a shared model (Play/Pause/Quit) to the player who asks for it, unless
    /// the model is locked or its current controller does not allow permission requests.
    /// </summary>
    public class Request3DModelControlHandler
    {
        private ModelViewingDevice device;

        public void SetDevice(ModelViewingDevice inDevice)
        {
            device = inDevice;
        }

        public void ListenEvents()
        {
            EventBus.StartListeningEvent<Request3DModelControlEvent>(OnRequest3DModelControlEvent);
        }

        public void StopListeningEvents()
        {
            EventBus.StopListeningEvent<Request3DModelControlEvent>(OnRequest3DModelControlEvent);
        }

        private void OnRequest3DModelControlEvent(Request3DModelControlEvent theEvent)
        {
            ModelViewingDevice.SharedModel sharedModel = device.FindSharedModel(theEvent.modelId);
            if (sharedModel == null)
            {
                Debug.LogError("[Request3DModelControlHandler][OnRequest3DModelControlEvent] sharedModel not found. modelId: " + theEvent.modelId);
                return;
            }
            string controller = sharedModel.metadata.modelControlOwner;
            // A refusal needs either the lock or an explicit false stored for the current
            // controller; a controller with no stored setting counts as allowing requests.
            if (sharedModel.isLocked || !device.GetComponent<ModelControlHelper>().IsAllowPermissionRequest(controller))
            {
                Debug.LogWarning("[Request3DModelControlHandler][OnRequest3DModelControlEvent] refused: model " + theEvent.modelId + " is locked or " + controller + " does not allow permission requests");
                return;
            }
            Debug.Log("[Request3DModelControlHandler][OnRequest3DModelControlEvent] model " + theEvent.modelId + " control: " + controller + " -> " + theEvent.requesterId);
            // Only the metadata field changes here; the requester's id replaces the old owner with
            // no further check.
            sharedModel.metadata.modelControlOwner = theEvent.requesterId;
        }
    }
}
