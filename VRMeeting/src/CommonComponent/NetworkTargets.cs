namespace CommonComponent
{
    /// <summary>
    /// The players of the room a message is sent to.
    /// </summary>
    public enum NetworkTargets
    {
        ALL,
        OTHERS
    }
}
