namespace VRMeeting.Teleport
{
    /// <summary>
    /// A teleport target that seats the user on the chair with the same seat index.
    /// </summary>
    public class TeleportableSeat : TeleportableObject
    {
        public int SeatIndex;
    }
}
