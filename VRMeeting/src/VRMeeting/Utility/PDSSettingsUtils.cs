using UnityEngine;
using VRMeeting.Settings;

namespace VRMeeting.Utility
{
    /// <summary>
    /// The user's settings, kept in the local preferences.
    /// </summary>
    public static class PDSSettingsUtils
    {
        public const string VISUAL_QUALITY_KEY = "PDSSettings_VisualQuality";
        public const string POLYGON_STREAMING_BUDGET_KEY = "PDSSettings_PolygonStreamingBudget";
        public const string FORCE_STAGE_SERVER_LOCATION_KEY = "PDSSettings_ForceStageServerLocation";

        /// <summary>
        /// Whether the stage servers are used instead of the production ones.
        /// </summary>
        public static bool ForceStageServerLocationConfig
        {
            get { return PlayerPrefs.GetInt(FORCE_STAGE_SERVER_LOCATION_KEY, 0) == 1; }
        }

        public static VisualQuality GetVisualQuality()
        {
            return (VisualQuality)PlayerPrefs.GetInt(VISUAL_QUALITY_KEY, (int)VisualQuality.Mid);
        }

        /// <summary>
        /// The saved triangle budget as text; empty when none was saved.
        /// </summary>
        public static string LoadPolygonStreamingBudgetFromLocal()
        {
            return PlayerPrefs.GetString(POLYGON_STREAMING_BUDGET_KEY, string.Empty);
        }
    }
}
