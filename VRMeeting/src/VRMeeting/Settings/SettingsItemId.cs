/*
 * Settings item names: VisualQuality is 0, AllowPermissionRequest is 1.
 */
namespace VRMeeting.Settings
{
    public enum SettingsItemId
    {
        VisualQuality,
        AllowPermissionRequest
    }
}
