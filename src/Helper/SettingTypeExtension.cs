/*
 * Tells whether a setting type takes a plain on/off value.
 */
using TorroVia.Core.Enums;

namespace TorroVia.Core.Helper
{
    public static class SettingTypeExtension
    {
        public static bool IsBoolSetting(this SettingType settingType)
        {
            switch(settingType)
            {
                case SettingType.ReferrerHeader:
                case SettingType.TrackingProtection:
                case SettingType.TrackingContent:
                case SettingType.Cookies:
                    return false;
                default:
                    return true;
            }
        }
    }
}
