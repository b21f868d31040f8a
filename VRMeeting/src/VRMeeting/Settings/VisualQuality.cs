/*
 * PDSSettingsUtils stores these levels as ints (Low 0, Mid 1, High 2).
 */
namespace VRMeeting.Settings
{
    public enum VisualQuality
    {
        Low,
        Mid,
        High
    }
}
