// Plays the library's caller with the smallest browser, profile, setting, backup strategy and
// logger, over a profile folder: mono TorroVia.Example.exe PROFILE_FOLDER BACKUP_FOLDER
using System;
using System.Collections.Generic;
using System.IO;
using CytaLin.Commons.Interfaces;
using TorroVia.Core.Endpoint;
using TorroVia.Core.Enums;
using TorroVia.Core.Helper;
using TorroVia.Core.Interfaces;
using TorroVia.Core.Models;
using TorroVia.Core.Models.Backup;
using TorroVia.Core.Models.Cookies;
using TorroVia.Core.Models.Storage;
using TorroVia.Core.Service;

/// <summary>
/// Logger handed to every library object built here; the Debug overloads print nothing, and the
/// overloads that take an exception print only its Message.
/// </summary>
class ConsoleLog : ICytaLin
{
    public void Info(string message) => Console.WriteLine("INFO  " + message);
    public void Info(string message, Exception exception) => Console.WriteLine("INFO  " + message + " " + exception.Message);
    public void Warn(string message) => Console.WriteLine("WARN  " + message);
    public void Debug(string message) { }
    public void Debug(Exception exception) { }
    public void Debug(string message, Exception exception) { }
    public void Error(string message) => Console.WriteLine("ERROR " + message);
    public void Error(Exception exception) => Console.WriteLine("ERROR " + exception.Message);
    public void Error(string message, Exception exception) => Console.WriteLine("ERROR " + message + " " + exception.Message);
}

class Profile : IProfile
{
    public string Name { get; set; }
    public string FullPath { get; set; }
    public bool IsDefault { get; set; } = true;
    public bool IsRelative { get; set; }
    /// <summary>
    /// Each read builds a new provider over the SQLite file Cookies in the profile folder, with
    /// table cookies and host names in column host_key.
    /// </summary>
    public ICookieInformationProvider CookieProvider => new SqliteBasedProfileCookieProvider(
        Path.Combine(FullPath, "Cookies"), "cookies", new SqliteBasedProfileCookieProvider.ColumnNames { Host = "host_key" }, Program.Log);
}

class Browser : IBrowser
{
    public Profile Profile;
    /// <summary>
    /// Each read builds a new provider over the whole browser rather than one profile.
    /// </summary>
    public ICookieInformationProvider CookieProvider => new BrowserCookieProvider(this, Program.Log);
    public string BrowserDownloadUrl => null;
    public BrowserType GetBrowserType() => BrowserType.GoogleChrome;
    public string GetVersion() => "1.0";
    public bool IsActive() => false;
    public bool IsInstalled() => true;
    /// <summary>
    /// Profile must be assigned before calling the members that read Profile.FullPath, such as the
    /// setting files or recommendations, which otherwise throw NullReferenceException.
    /// </summary>
    public IEnumerable<IProfile> GetProfiles() => new[] { Profile };
    public IEnumerable<ISettingFile> GetAllSettingFiles() => GetAllProfileSettingFiles();
    /// <summary>
    /// The only setting file is the JSON file Preferences in the profile folder, and
    /// GetAllSettingFiles returns the same.
    /// </summary>
    public IEnumerable<ISettingFile> GetAllProfileSettingFiles() => new[] { new JsonSettingFile(Path.Combine(Profile.FullPath, "Preferences"), Program.Log) };
    public IEnumerable<ISetting> GetAllSettings() => new ISetting[0];
    public void LaunchBrowser(string args = null) { }
    public void CloseBrowser() { }
    public RecommendationService GetRecommendationService() =>
        new RecommendationService(Program.Log, new StorageEndpoint<RecommendationStorage>(Program.Log, Profile.FullPath, "recommendations.json"));
    /// <summary>
    /// Backups cover only the Preferences file, stored under the type Setting.
    /// </summary>
    public List<IBackupStrategy> GetBackupStrategies() => new List<IBackupStrategy> { new PreferencesBackup() };
    public List<ICleaningStrategy> GetCleaningStrategies() => new List<ICleaningStrategy>();
}

class DoNotTrack : BoolSettingBase
{
    public DoNotTrack(IBrowser browser) : base(browser, null, Program.Log, SettingType.DoNotTrack, "enable_do_not_track", false) { }
}

class PreferencesBackup : FileBackupStrategyBase
{
    public PreferencesBackup() : base(BackupDataType.Setting, new[] { "Preferences" }, Program.Log) { }
}

static class Program
{
    public static readonly ICytaLin Log = new ConsoleLog();

    static void Main(string[] args)
    {
        // args[0] is the profile folder and args[1] the backup folder; fewer arguments throw
        // IndexOutOfRangeException. The name is the last segment of the full path after trailing
        // '/' characters are trimmed, so /home/u/prof/ gives prof. A trailing backslash is not
        // trimmed and would give an empty name.
        var profile = new Profile { Name = Path.GetFileName(Path.GetFullPath(args[0]).TrimEnd('/')), FullPath = Path.GetFullPath(args[0]) };
        var browser = new Browser { Profile = profile };

        var setting = new DoNotTrack(browser);
        setting.Refresh();
        Console.WriteLine($"Setting {setting.Name}: {setting.Value}");
        // Toggle runs first inside the interpolation, so the Value printed after it is the value
        // after toggling.
        Console.WriteLine($"Toggle: {setting.Toggle()}, now {setting.Value}");

        // Uses the profile's own cookie provider, which reads its Cookies database directly.
        Console.WriteLine("Cookie domains: " + string.Join(", ", profile.CookieProvider.GetDistinctDomains()));

        // The 5 is the limit that the tests show applying to automatic backups.
        var backupService = new BackupService(new BackupEndpoint(Log, args[1]), 5, Log);
        // A null password and false make this a manual backup without encryption.
        Console.WriteLine($"Backup created: {backupService.CreateBackup(new List<IBrowser> { browser }, null, false)}");
        // Lists every backup in the folder, including those from earlier runs.
        foreach (var backup in backupService.GetBackups())
        {
            Console.WriteLine($"Backup {backup.TimeStamp:O}: {backup.BackupEntries.Count} entries, {backup.ArchivePath}");
        }
    }
}
