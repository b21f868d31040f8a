using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Places the shared in-room keyboard: at the pose of the spawner that opens it, and where it was
    /// when the same spawner opens it again. Reset forgets that place, so the next opening takes the
    /// spawner's current pose.
    /// </summary>
    public static class MultiKeyboardTransHandler
    {
        private static Transform placedAtSpawnerTrans = null;

        public static void Place(Transform inKeyboardTrans, Transform inSpawnerTrans)
        {
            if (placedAtSpawnerTrans != inSpawnerTrans)
            {
                placedAtSpawnerTrans = inSpawnerTrans;
                inKeyboardTrans.position = inSpawnerTrans.position;
                inKeyboardTrans.rotation = inSpawnerTrans.rotation;
            }
        }

        public static void Reset()
        {
            placedAtSpawnerTrans = null;
        }
    }
}
