namespace CommonComponent
{
    /// <summary>
    /// The hand a controller, button query or event belongs to.
    /// </summary>
    public enum Hand
    {
        LEFT,
        RIGHT
    }
}
