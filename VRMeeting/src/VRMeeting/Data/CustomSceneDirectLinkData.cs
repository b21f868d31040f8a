using System;

namespace VRMeeting.Data
{
    /// <summary>
    /// What a custom scene's direct link button opens: an app package, else a URI; index numbers the
    /// scene's direct link buttons.
    /// </summary>
    [Serializable]
    public class CustomSceneDirectLinkData
    {
        public int index;
        public string intentPackage;
        public string Uri;
    }
}
