namespace VRMeeting
{
    /// <summary>
    /// Facts of this build. The China SKU is built with the CHINA_SKU scripting define.
    /// </summary>
    public static class Version
    {
#if CHINA_SKU
        public static readonly bool IsChinaSku = true;
#else
        public static readonly bool IsChinaSku = false;
#endif
    }
}
