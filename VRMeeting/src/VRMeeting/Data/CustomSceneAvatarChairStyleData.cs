using System;

namespace VRMeeting.Data
{
    /// <summary>
    /// The chair style (chairId) of the avatars in a region ("DefaultRegion" outside the subregions).
    /// </summary>
    [Serializable]
    public class CustomSceneAvatarChairStyleData
    {
        public string regionId;
        public string chairId;
    }
}
