namespace CommonComponent
{
    /// <summary>
    /// Headset models told apart by the HMD managers. NotDefined means the model is not known yet.
    /// </summary>
    public enum VRHeadSetDevice
    {
        NotDefined,
        Vive,
        VivePro,
        VivePro2,
        Oculus,
        Horus,
        Index,
        Sunrise
    }
}
