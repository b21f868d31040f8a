namespace SelteRen
{
    /// <summary>
    /// The pointer shapes a browser panel shows over its page.
    /// </summary>
    public enum CursorType
    {
        Pointer,
        IBeam,
        Hand
    }
}
