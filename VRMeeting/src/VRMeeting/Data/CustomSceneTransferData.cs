using System;

namespace VRMeeting.Data
{
    /// <summary>
    /// Where a custom scene's transfer button moves the user: world position and Euler angles; index
    /// numbers the scene's transfer buttons.
    /// </summary>
    [Serializable]
    public class CustomSceneTransferData
    {
        public int index;
        public float destPositionX;
        public float destPositionY;
        public float destPositionZ;
        public float destRotationX;
        public float destRotationY;
        public float destRotationZ;
    }
}
