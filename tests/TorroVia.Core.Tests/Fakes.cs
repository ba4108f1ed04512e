/*
 * Test doubles for the core library. TempDir gives each test its own folder and deletes it
 * afterwards. TestLog records every log call as one string in a list. TestBrowser turns each
 * profile name into a subfolder of a root, and each TestProfile points at a "Preferences" JSON
 * file and a "Cookies" SQLite file inside its folder. Active is a plain property that IsActive
 * returns, so a test changes the browser's running state just by assigning it. The recommendation
 * storage lives under root/storage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CytaLin.Commons.Interfaces;
using TorroVia.Core.Endpoint;
using TorroVia.Core.Enums;
using TorroVia.Core.Interfaces;
using TorroVia.Core.Models;
using TorroVia.Core.Models.Cookies;
using TorroVia.Core.Models.Storage;
using TorroVia.Core.Service;

namespace TorroVia.Core.Tests
{
    /// <summary>A temporary folder, removed on Dispose.</summary>
    public sealed class TempDir : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format is 32 hex digits without hyphens, so folders made by tests
        /// running in parallel never collide; the value is fixed once per instance.
        /// </summary>
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tv-" + Guid.NewGuid().ToString("N"));

        public TempDir()
        {
            Directory.CreateDirectory(Path);
        }

        /// <summary>
        /// relativePath may hold subfolders: "A/Preferences" creates folder A first. Existing
        /// content is overwritten, and the full path is returned so tests can hand it straight to
        /// the code under test.
        /// </summary>
        public string File(string relativePath, string content)
        {
            var full = System.IO.Path.Combine(Path, relativePath);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(full));
            System.IO.File.WriteAllText(full, content);
            return full;
        }

        public void Dispose()
        {
            // The existence check lets Dispose run twice, or after the folder is already gone,
            // without throwing; the delete is recursive.
            if (Directory.Exists(Path))
            {
                Directory.Delete(Path, true);
            }
        }
    }

    public class TestLog : ICytaLin
    {
        /// <summary>
        /// Each overload adds exactly one entry, and overloads that take an exception add the
        /// message, a space, then exception.ToString(), so tests can look for an exact message with
        /// Contains.
        /// </summary>
        public List<string> Lines { get; } = new List<string>();
        public void Info(string message) => Lines.Add(message);
        public void Info(string message, Exception exception) => Lines.Add(message + " " + exception);
        public void Warn(string message) => Lines.Add(message);
        public void Debug(string message) => Lines.Add(message);
        public void Debug(Exception exception) => Lines.Add(exception.ToString());
        public void Debug(string message, Exception exception) => Lines.Add(message + " " + exception);
        public void Error(string message) => Lines.Add(message);
        public void Error(Exception exception) => Lines.Add(exception.ToString());
        public void Error(string message, Exception exception) => Lines.Add(message + " " + exception);
    }

    /// <summary>A profile folder with a JSON setting file "Preferences" and an SQLite database "Cookies".</summary>
    public class TestProfile : IProfile
    {
        public string Name { get; set; }
        public string FullPath { get; set; }
        public bool IsDefault { get; set; }
        public bool IsRelative { get; set; }
        /// <summary>
        /// A new provider is built on every get, reading table "cookies" of the profile's "Cookies"
        /// file with "host_key" as the host column.
        /// </summary>
        public ICookieInformationProvider CookieProvider =>
            new SqliteBasedProfileCookieProvider(Path.Combine(FullPath, "Cookies"), "cookies",
                new SqliteBasedProfileCookieProvider.ColumnNames { Host = "host_key" }, null);
    }

    /// <summary>The caller's browser over profile folders below a root folder.</summary>
    public class TestBrowser : IBrowser
    {
        private readonly string _root;
        /// <summary>
        /// Created on first use by GetRecommendationService and then reused by this instance.
        /// </summary>
        private RecommendationService _recommendationService;
        public List<IProfile> Profiles { get; }
        public bool Active { get; set; }
        public BrowserType Type { get; set; } = BrowserType.GoogleChrome;
        public List<IBackupStrategy> BackupStrategies { get; } = new List<IBackupStrategy>();

        public TestBrowser(string root, params string[] profileNames)
        {
            _root = root;
            // FullPath is root/name. IsDefault and IsRelative are left false, and with no names
            // the list is empty.
            Profiles = profileNames.Select(name => (IProfile)new TestProfile { Name = name, FullPath = Path.Combine(root, name) }).ToList();
            // The folders must exist before any Preferences file can be written into them.
            Profiles.ForEach(p => Directory.CreateDirectory(p.FullPath));
        }

        public ICookieInformationProvider CookieProvider => new BrowserCookieProvider(this, null);
        public string BrowserDownloadUrl => null;
        public BrowserType GetBrowserType() => Type;
        /// <summary>
        /// Built from the enum value, so browsers of different Type report different versions.
        /// </summary>
        public string GetVersion() => "1.2." + (int)Type;
        public bool IsActive() => Active;
        public bool IsInstalled() => true;
        public IEnumerable<IProfile> GetProfiles() => Profiles;
        public IEnumerable<ISettingFile> GetAllSettingFiles() => GetAllProfileSettingFiles();
        public IEnumerable<ISettingFile> GetAllProfileSettingFiles() =>
            Profiles.Select(p => new JsonSettingFile(Path.Combine(p.FullPath, "Preferences"), null)).ToList();
        public IEnumerable<ISetting> GetAllSettings() => Array.Empty<ISetting>();
        public void LaunchBrowser(string args = null) { }
        public void CloseBrowser() { }
        /// <summary>
        /// Every TestBrowser on the same root uses the same root/storage/recommendations.json file,
        /// even though each one has its own service instance.
        /// </summary>
        public RecommendationService GetRecommendationService() => _recommendationService ??
            (_recommendationService = new RecommendationService(null, new StorageEndpoint<RecommendationStorage>(null, Path.Combine(_root, "storage"), "recommendations.json")));
        public List<IBackupStrategy> GetBackupStrategies() => BackupStrategies;
        public List<ICleaningStrategy> GetCleaningStrategies() => new List<ICleaningStrategy>();
    }
}
