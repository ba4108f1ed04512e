/*
 * Exercises BackupService on temporary folders: it creates backups of test browsers, lists them
 * again through a fresh service over the same folder, deletes them, restores chosen data types
 * with and without passwords, switches the backup folder and prunes old automatic backups. Browser
 * builds two profiles with known file contents and attaches a file-and-folder strategy for
 * bookmarks and a file strategy for Preferences. With these, each test can change files and check
 * what a restore brings back. Most steps make a new service through Service, so the results come
 * from what was written to disk rather than from one service's memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorroVia.Core.Endpoint;
using TorroVia.Core.Enums;
using TorroVia.Core.Interfaces;
using TorroVia.Core.Models.Backup;
using TorroVia.Core.Service;
using Xunit;

namespace TorroVia.Core.Tests
{
    /// <summary>
    /// Concrete strategy over named files in each profile, without a logger.
    /// </summary>
    public class FilesBackup : FileBackupStrategyBase
    {
        public FilesBackup(BackupDataType type, params string[] files) : base(type, files, null) { }
    }

    /// <summary>
    /// Concrete strategy over named files and folders in each profile, without a logger.
    /// </summary>
    public class FolderBackup : FileAndFolderBackupStrategyBase
    {
        public FolderBackup(BackupDataType type, string[] files, string[] folders) : base(type, files, folders, null) { }
    }

    public class BackupTests
    {
        /// <summary>
        /// Fixed write time given to each Bookmarks file, so a restore can be checked to bring the
        /// archived timestamp back.
        /// </summary>
        private static readonly DateTime _written = new DateTime(2020, 1, 2, 3, 4, 5);

        /// <summary>Profiles A and B, each with a file Bookmarks and a folder Ext with a file in a subfolder.</summary>
        private static TestBrowser Browser(TempDir dir)
        {
            var browser = new TestBrowser(Path.Combine(dir.Path, "profiles"), "A", "B");
            foreach (var profile in browser.Profiles)
            {
                // File returns the path it wrote, so its timestamp can be set in the same step.
                File.SetLastWriteTime(dir.File($"profiles/{profile.Name}/Bookmarks", "bookmarks of " + profile.Name), _written);
                dir.File($"profiles/{profile.Name}/Ext/sub/b.txt", "b of " + profile.Name);
                dir.File($"profiles/{profile.Name}/Preferences", "{}");
            }

            // Bookmark covers the file Bookmarks and the folder Ext with its subfolder, and
            // Setting covers Preferences.
            browser.BackupStrategies.Add(new FolderBackup(BackupDataType.Bookmark, new[] { "Bookmarks" }, new[] { "Ext" }));
            browser.BackupStrategies.Add(new FilesBackup(BackupDataType.Setting, "Preferences"));
            return browser;
        }

        /// <summary>
        /// Both the endpoint and the service get a null logger; maxBackups is 5 unless a test
        /// passes another limit.
        /// </summary>
        private static BackupService Service(TempDir dir, int maxBackups = 5) =>
            new BackupService(new BackupEndpoint(null, Path.Combine(dir.Path, "backups")), maxBackups, null);

        /// <summary>
        /// One request for one browser, listing the data types to restore.
        /// </summary>
        private static List<RestoreDataRequest> Request(IBrowser browser, params BackupDataType[] types) =>
            new List<RestoreDataRequest> { new RestoreDataRequest(browser, types.ToList()) };

        [Fact]
        public void CreateBackupStoresMetadataAndArchive()
        {
            using (var dir = new TempDir())
            {
                var chrome = Browser(dir);
                // A browser without profiles contributes its version but no entries.
                var edge = new TestBrowser(Path.Combine(dir.Path, "edge")) { Type = BrowserType.MicrosoftEdge };

                Assert.True(Service(dir).CreateBackup(new List<IBrowser> { chrome, edge }, "secret", true));

                var files = Directory.GetFiles(Path.Combine(dir.Path, "backups")).Select(Path.GetFileName).ToList();
                // Two files: the archive, named BrowserBackupArchiv_ and so on, and one other.
                Assert.Equal(2, files.Count);
                Assert.Single(files, f => f.StartsWith("BrowserBackupArchiv_"));
                var backup = Service(dir).GetBackups().Single();
                Assert.True(backup.HasPassword);
                Assert.True(backup.IsAutomatic);
                Assert.Equal("1.2.0", backup.BrowserVersions[BrowserType.GoogleChrome]);
                Assert.Equal("1.2.2", backup.BrowserVersions[BrowserType.MicrosoftEdge]);
                // Six entries: the two profiles times three items each, Bookmarks, Ext and
                // Preferences.
                Assert.Equal(6, backup.BackupEntries.Count);
                Assert.Equal(new[] { BackupDataType.Bookmark, BackupDataType.Setting }, backup.GetBackupDataTypes(BrowserType.GoogleChrome).ToArray());
                using (var zip = Ionic.Zip.ZipFile.Read(backup.ArchivePath))
                {
                    // With a password, every archive entry is WinZip AES-256 encrypted.
                    Assert.All(zip.Entries, e => Assert.Equal(Ionic.Zip.EncryptionAlgorithm.WinZipAes256, e.Encryption));
                }
            }
        }

        [Fact]
        public void BackupsAreListedAgainAndDeleted()
        {
            using (var dir = new TempDir())
            {
                var browser = Browser(dir);
                Service(dir).CreateBackup(new List<IBrowser> { browser }, null, false);
                Service(dir).CreateBackup(new List<IBrowser> { browser }, null, false);

                var service = Service(dir);
                var backups = service.GetBackups();
                Assert.Equal(2, backups.Count);
                // Without a password and with false, both backups read back as neither protected
                // nor automatic.
                Assert.All(backups, b => Assert.False(b.HasPassword || b.IsAutomatic));

                service.DeleteBackup(backups[0]);
                Assert.Equal(backups[1].TimeStamp, Service(dir).GetBackups().Single().TimeStamp);
                // Each backup has two files, so two files left means that both files of the
                // deleted backup are gone.
                Assert.Equal(2, Directory.GetFiles(Path.Combine(dir.Path, "backups")).Length);
            }
        }

        [Fact]
        public void RestoreBringsBackTheChosenDataTypes()
        {
            using (var dir = new TempDir())
            {
                var browser = Browser(dir);
                Service(dir).CreateBackup(new List<IBrowser> { browser }, "secret", false);
                // Changes made after the backup, which the Bookmark restore below must undo in
                // part and leave alone in part.
                foreach (var name in new[] { "A/Bookmarks", "B/Bookmarks", "A/Preferences" })
                {
                    dir.File("profiles/" + name, "changed");
                }
                Directory.Delete(Path.Combine(dir.Path, "profiles/A/Ext"), true);

                var service = Service(dir);
                var backup = service.GetBackups().Single();
                // A wrong password is reported as BadPassword rather than Failed, and the correct
                // one then succeeds.
                Assert.Equal(RestoreResult.BadPassword, service.RestoreBackup(backup, Request(browser, BackupDataType.Bookmark), "wrong"));
                Assert.Equal(RestoreResult.Successful, service.RestoreBackup(backup, Request(browser, BackupDataType.Bookmark), "secret"));

                // Profiles[1] is B, whose Bookmarks gets back both its content and the write time
                // _written.
                var bookmarks = Path.Combine(browser.Profiles[1].FullPath, "Bookmarks");
                Assert.Equal("bookmarks of B", File.ReadAllText(bookmarks));
                Assert.Equal(_written, File.GetLastWriteTime(bookmarks));
                // A's deleted Ext folder comes back together with its subfolder file.
                Assert.Equal("b of A", File.ReadAllText(Path.Combine(dir.Path, "profiles/A/Ext/sub/b.txt")));
                // Setting was not requested, so A's changed Preferences stays.
                Assert.Equal("changed", File.ReadAllText(Path.Combine(dir.Path, "profiles/A/Preferences")));
            }
        }

        [Fact]
        public void RestoreOutsideTheProfileFailsAndStopsTheRest()
        {
            using (var dir = new TempDir())
            {
                var browser = Browser(dir);
                dir.File("profiles/outside", "outside");
                // The path ../outside points out of the profile folder into profiles itself.
                browser.BackupStrategies.Add(new FilesBackup(BackupDataType.Cookie, "../outside"));
                var service = Service(dir);
                service.CreateBackup(new List<IBrowser> { browser }, null, false);
                dir.File("profiles/outside", "changed");
                dir.File("profiles/A/Bookmarks", "changed");

                // Restoring Cookie and Bookmark together fails as a whole: neither the outside
                // file nor A's Bookmarks is put back.
                var result = service.RestoreBackup(service.GetBackups().Single(), Request(browser, BackupDataType.Cookie, BackupDataType.Bookmark), null);

                Assert.Equal(RestoreResult.Failed, result);
                Assert.Equal("changed", File.ReadAllText(Path.Combine(dir.Path, "profiles/outside")));
                Assert.Equal("changed", File.ReadAllText(Path.Combine(dir.Path, "profiles/A/Bookmarks")));
            }
        }

        [Fact]
        public void ChangeBackupEndpointRefusesNullAndUsesTheNewOne()
        {
            using (var dir = new TempDir())
            {
                var browser = Browser(dir);
                var service = Service(dir);
                // A null endpoint is refused with false, and the old folder stays in use for the
                // next backup.
                Assert.False(service.ChangeBackupEndpoint(null));
                Assert.True(service.CreateBackup(new List<IBrowser> { browser }, null, false));

                Assert.True(service.ChangeBackupEndpoint(new BackupEndpoint(null, Path.Combine(dir.Path, "other"))));
                // After the switch, listing reads only the new folder, which is still empty.
                Assert.Empty(service.GetBackups());
                Assert.True(service.CreateBackup(new List<IBrowser> { browser }, null, false));
                Assert.Single(Service(dir).GetBackups());
                // The original folder still holds only the first backup, and the new folder holds
                // the two files of the second.
                Assert.Equal(2, Directory.GetFiles(Path.Combine(dir.Path, "other")).Length);
            }
        }

        [Fact]
        public void OnlyTheNewestAutomaticBackupsAreKept()
        {
            using (var dir = new TempDir())
            {
                var browser = new TestBrowser(Path.Combine(dir.Path, "profiles"));
                // A limit of 100 lets the manual backup and all eight automatic ones stay.
                var unlimited = Service(dir, 100);
                unlimited.CreateBackup(new List<IBrowser> { browser }, null, false);
                for (var i = 0; i < 8; i++)
                {
                    unlimited.CreateBackup(new List<IBrowser> { browser }, null, true);
                }

                var before = unlimited.GetBackups().Where(b => b.IsAutomatic).OrderBy(b => b.TimeStamp).ToList();
                // A service over the same folder with limit 5 makes a ninth automatic backup and
                // prunes.
                Assert.True(Service(dir, 5).CreateBackup(new List<IBrowser> { browser }, null, true));

                var after = unlimited.GetBackups();
                Assert.Single(after, b => !b.IsAutomatic);
                var automatic = after.Where(b => b.IsAutomatic).OrderBy(b => b.TimeStamp).Select(b => b.TimeStamp).ToList();
                Assert.Equal(5, automatic.Count);
                // Of nine automatic backups five remain, the four oldest being dropped. The four
                // newest from before, before[4] to before[7], are the oldest survivors, and the
                // fifth is the new one. The manual backup is untouched.
                Assert.Equal(before.Skip(4).Select(b => b.TimeStamp), automatic.Take(4));
            }
        }

        [Fact]
        public void AWhitespacePasswordLeavesTheBackupOpen()
        {
            using (var dir = new TempDir())
            {
                var browser = Browser(dir);
                var service = Service(dir);
                // A password of only spaces counts as none.
                service.CreateBackup(new List<IBrowser> { browser }, "  ", false);

                var backup = service.GetBackups().Single();
                Assert.False(backup.HasPassword);
                // Restoring with a null password then succeeds.
                Assert.Equal(RestoreResult.Successful, service.RestoreBackup(backup, Request(browser, BackupDataType.Setting), null));
            }
        }

        [Fact]
        public void LoadBackupDataWithoutProfilesOrStrategiesIsEmpty()
        {
            using (var dir = new TempDir())
            {
                var noProfiles = new TestBrowser(dir.Path);
                noProfiles.BackupStrategies.Add(new FilesBackup(BackupDataType.Setting, "Preferences"));

                // No profiles gives no data even with a strategy, and a profile without strategies
                // gives none either.
                Assert.Empty(Service(dir).LoadBackupData(noProfiles));
                Assert.Empty(Service(dir).LoadBackupData(new TestBrowser(dir.Path, "A")));
            }
        }
    }
}
