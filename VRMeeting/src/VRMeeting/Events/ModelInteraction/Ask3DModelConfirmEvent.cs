using System;
using VRMeeting.Menu;

namespace VRMeeting.Events.ModelInteraction
{
    /// <summary>
    /// Asks the user whether to download (isDownload) or load the model; the answer goes to
    /// onConfirm.
    /// </summary>
    public class Ask3DModelConfirmEvent
    {
        public readonly ModelViewingDevice.SharedModel model;
        public readonly bool isDownload;
        public readonly Action<bool> onConfirm;

        public Ask3DModelConfirmEvent( ModelViewingDevice.SharedModel inModel, bool inIsDownload, Action<bool> inOnConfirm )
        {
            model = inModel;
            isDownload = inIsDownload;
            onConfirm = inOnConfirm;
        }
    }
}
