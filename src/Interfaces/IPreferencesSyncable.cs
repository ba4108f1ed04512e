/*
 * Contract for a browser whose preferences sync can be queried and turned off.
 */
using TorroVia.Core.Enums;

namespace TorroVia.Core.Interfaces {
    public interface IPreferencesSyncable {
        BrowserType GetBrowserType();
        bool IsPreferencesSyncEnabled();
        bool DisablePreferencesSync();
    }
}
