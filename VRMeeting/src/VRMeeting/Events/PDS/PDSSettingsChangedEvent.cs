using VRMeeting.Settings;

namespace VRMeeting.Events.PDS
{
    /// <summary>
    /// A setting changed; newSettingValue is of the setting's type (VisualQuality, bool).
    /// </summary>
    public class PDSSettingsChangedEvent
    {
        public readonly SettingsItemId settingItemId;
        public readonly object newSettingValue;

        public PDSSettingsChangedEvent( SettingsItemId inSettingItemId, object inNewSettingValue )
        {
            settingItemId = inSettingItemId;
            newSettingValue = inNewSettingValue;
        }
    }
}
