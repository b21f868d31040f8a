namespace VRMeeting.Teleport
{
    /// <summary>
    /// Whether the teleport ray may land on an object.
    /// </summary>
    public enum TeleportingTag
    {
        Valid,
        Invalid
    }
}
