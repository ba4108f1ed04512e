/*
 * Contract for one browser: it reports the browser's type, version and state, lists its profiles,
 * setting files and settings, starts or closes it, and hands out its recommendation service and
 * its backup and cleaning strategies.
 */
using System.Collections.Generic;
using TorroVia.Core.Enums;
using TorroVia.Core.Service;

namespace TorroVia.Core.Interfaces {
    public interface IBrowser {
        ICookieInformationProvider CookieProvider { get; }
        string BrowserDownloadUrl { get; }

        BrowserType GetBrowserType();
        string GetVersion();
        bool IsActive();
        bool IsInstalled();
        IEnumerable<IProfile> GetProfiles();
        IEnumerable<ISettingFile> GetAllSettingFiles();
        IEnumerable<ISettingFile> GetAllProfileSettingFiles();
        IEnumerable<ISetting> GetAllSettings();
        void LaunchBrowser(string args = null);
        void CloseBrowser();

        RecommendationService GetRecommendationService();
        List<IBackupStrategy> GetBackupStrategies();
        List<ICleaningStrategy> GetCleaningStrategies();
    }
}
