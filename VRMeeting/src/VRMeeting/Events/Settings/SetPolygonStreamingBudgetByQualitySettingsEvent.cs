/*
 * Immutable event carrying one VisualQuality value, fixed at construction and read through
 * visualQuality.
 */
using VRMeeting.Settings;

namespace VRMeeting.Events.Settings
{
    public class SetPolygonStreamingBudgetByQualitySettingsEvent
    {
        public readonly VisualQuality visualQuality;

        public SetPolygonStreamingBudgetByQualitySettingsEvent( VisualQuality inVisualQuality )
        {
            visualQuality = inVisualQuality;
        }
    }
}
