namespace CommonComponent
{
    /// <summary>
    /// Callback signatures shared by the managers.
    /// </summary>
    public static class CallbackDefs
    {
        public delegate void VoidDelegate();
    }
}
