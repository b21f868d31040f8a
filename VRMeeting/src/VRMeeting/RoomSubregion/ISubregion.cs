namespace VRMeeting.RoomSubregion
{
    /// <summary>
    /// A part of the room with its own settings (voice audio, chair style), told apart by its id.
    /// </summary>
    public interface ISubregion
    {
        string SubregionId { get; }
    }
}
