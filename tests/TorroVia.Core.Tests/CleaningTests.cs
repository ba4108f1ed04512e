/*
 * Exercises the cleaning strategies on temporary profile folders. The cases are file patterns,
 * folders to empty or remove, SQLite rows deleted except protected cookie domains, SQL commands,
 * strategies grouped into one, cookie hosts and domains, and extension checks across profiles.
 * Most cleaning tests follow one order: Refresh, expect IsCleaned false, CleanUp, Refresh again,
 * expect IsCleaned true. Databases are built through System.Data.SQLite with Sql and Cookies, and
 * results are read back through SqlHelper.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using TorroVia.Core.Enums;
using TorroVia.Core.Helper;
using TorroVia.Core.Interfaces;
using TorroVia.Core.Models.Cleaning;
using TorroVia.Core.Models.Cookies;
using TorroVia.Core.Models.Extensions;
using Xunit;

namespace TorroVia.Core.Tests
{
    /// <summary>
    /// Groups two file strategies, for the files one and two in each profile, under a single data
    /// type.
    /// </summary>
    public class TwoFileCleanings : MultiCleaningStrategy
    {
        public TwoFileCleanings(IBrowser browser, CleaningDataType type) : base(browser, type, null) { }

        protected override void InitCleaningStrategies(List<ICleaningStrategy> cleaningStrategies)
        {
            cleaningStrategies.Add(new FileCleaningStrategy(_browser, CleaningDataType, new[] { "one" }, null));
            cleaningStrategies.Add(new FileCleaningStrategy(_browser, CleaningDataType, new[] { "two" }, null));
        }
    }

    /// <summary>
    /// The folder strategy comes first and uses the undefined type 9, which the folder test shows
    /// makes CleanUp return false. This lets the test see whether the file strategy after it still
    /// runs.
    /// </summary>
    public class FailingThenFileCleaning : MultiCleaningStrategy
    {
        public FailingThenFileCleaning(IBrowser browser) : base(browser, CleaningDataType.Cache, null) { }

        protected override void InitCleaningStrategies(List<ICleaningStrategy> cleaningStrategies)
        {
            cleaningStrategies.Add(new FolderCleaningStrategy(_browser, CleaningDataType, new[] { new FolderStrategy("one", (FolderStrategyType)9) }, null));
            cleaningStrategies.Add(new FileCleaningStrategy(_browser, CleaningDataType, new[] { "two" }, null));
        }
    }

    /// <summary>
    /// A profile that answers extension questions from two lists, both empty unless set.
    /// </summary>
    public class ExtensionProfile : TestProfile, IExtensionInfoProvider
    {
        public string[] Installed = new string[0];
        public string[] Active = new string[0];
        public bool IsExtensionInstalled(string extensionId) => Installed.Contains(extensionId);
        public bool IsExtensionActive(string extensionId) => Active.Contains(extensionId);
    }

    public class CleaningTests
    {
        /// <summary>
        /// This connection string allows creation, so unlike SqlHelper this makes a new database
        /// file; all the commands run in one call.
        /// </summary>
        private static void Sql(string database, string commands)
        {
            using (var connection = new SQLiteConnection("Data Source=" + database))
            using (var command = new SQLiteCommand(commands, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        private static string Cookies(string database, params string[] hosts)
        {
            // Makes one table cookies with a host_key column and one row per host. Hosts are
            // pasted into the SQL as they are, so they must not contain a quote.
            Sql(database, "CREATE TABLE cookies(host_key TEXT);" + string.Concat(hosts.Select(h => $"INSERT INTO cookies VALUES('{h}');")));
            return database;
        }

        /// <summary>
        /// Returns paths relative to folder, sorted, so that whole lists can be compared; the +1
        /// drops the separator after folder.
        /// </summary>
        private static string[] Files(string folder) =>
            Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(f => f.Substring(folder.Length + 1)).OrderBy(f => f).ToArray();

        [Fact]
        public void FileCleaningDeletesExactlyTheMatches()
        {
            using (var dir = new TempDir())
            {
                var browser = new TestBrowser(Path.Combine(dir.Path, "profiles"), "A", "B");
                foreach (var file in new[] { "A/History", "A/Cache1.tmp", "A/Cache22.tmp", "A/Cache.txt", "A/Storage/f1.db", "A/Storage/f12.db", "B/Cachex.tmp", "browser/Storage/x", "browser/Storage/sub/y", "browser/Local State", "browser/keep" })
                {
                    dir.File(file.StartsWith("browser") ? file : "profiles/" + file, "x");
                }

                // History matches only History. Cache*.tmp matches Cache1.tmp, Cache22.tmp and B's
                // Cachex.tmp but not Cache.txt. Storage/f?.db matches f1.db but not f12.db, since
                // ? stands for exactly one character.
                var profiles = new FileCleaningStrategy(browser, CleaningDataType.Cache, new[] { "History", "Cache*.tmp", "Storage/f?.db" }, null);
                var browserFiles = new BrowserFileCleaningStrategy(browser, CleaningDataType.Cache, new[] { "Storage/*", "Local State" }, Path.Combine(dir.Path, "browser"), null);
                profiles.Refresh();
                browserFiles.Refresh();
                Assert.False(profiles.IsCleaned || browserFiles.IsCleaned);

                Assert.True(profiles.CleanUp() && browserFiles.CleanUp());
                Assert.Equal(new[] { Path.Combine("A", "Cache.txt"), Path.Combine("A", "Storage", "f12.db") }, Files(Path.Combine(dir.Path, "profiles")));
                Assert.Equal(new[] { "keep" }, Files(Path.Combine(dir.Path, "browser")));
                Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(dir.Path, "browser", "Storage")));
                profiles.Refresh();
                browserFiles.Refresh();
                Assert.True(profiles.IsCleaned && browserFiles.IsCleaned);

                // With the browser marked active, a new matching file still leaves IsCleaned true
                // after Refresh.
                browser.Active = true;
                dir.File("profiles/B/History", "x");
                profiles.Refresh();
                Assert.True(profiles.IsCleaned);
            }
        }

        [Fact]
        public void FolderCleaningEmptiesOrRemovesFolders()
        {
            using (var dir = new TempDir())
            {
                var browser = new TestBrowser(Path.Combine(dir.Path, "profiles"), "A", "B");
                foreach (var folder in new[] { "profiles/A", "profiles/B", "browser" })
                {
                    dir.File(folder + "/Cache/sub/x", "x");
                    dir.File(folder + "/GPUCache/y", "y");
                }

                // DeleteFolderContentOnly keeps Cache but empties it, subfolders included, and
                // DeleteFolderAndContent removes GPUCache itself.
                var strategies = new[] { new FolderStrategy("Cache", FolderStrategyType.DeleteFolderContentOnly), new FolderStrategy("GPUCache", FolderStrategyType.DeleteFolderAndContent) };
                // The same folder rules, applied once per profile and once to the browser folder.
                var cleanings = new ICleaningStrategy[]
                {
                    new FolderCleaningStrategy(browser, CleaningDataType.Cache, strategies, null),
                    new BrowserFolderCleaningStrategy(browser, CleaningDataType.Cache, strategies, Path.Combine(dir.Path, "browser"), null)
                };
                foreach (var cleaning in cleanings)
                {
                    cleaning.Refresh();
                    Assert.False(cleaning.IsCleaned);
                    Assert.True(cleaning.CleanUp());
                    cleaning.Refresh();
                    Assert.True(cleaning.IsCleaned);
                }

                foreach (var folder in new[] { "profiles/A", "profiles/B", "browser" })
                {
                    Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(dir.Path, folder, "Cache")));
                    Assert.False(Directory.Exists(Path.Combine(dir.Path, folder, "GPUCache")));
                }

                // A strategy type that ClearFolder refuses stands in for a folder that can't be cleared.
                var refused = new[] { new FolderStrategy("Cache", (FolderStrategyType)9) };
                // Both the profile variant and the browser variant report false rather than
                // throwing.
                Assert.False(new FolderCleaningStrategy(browser, CleaningDataType.Cache, refused, null).CleanUp());
                Assert.False(new BrowserFolderCleaningStrategy(browser, CleaningDataType.Cache, refused, Path.Combine(dir.Path, "browser"), null).CleanUp());
            }
        }

        [Fact]
        public void TableCleaningKeepsProtectedCookieDomains()
        {
            using (var dir = new TempDir())
            {
                var browser = new TestBrowser(dir.Path, "A", "B");
                // Only profile A gets a Cookies database; the test ends by checking that none
                // appears for B.
                var database = Cookies(Path.Combine(dir.Path, "A", "Cookies"), "google.com", "mail.google.com", ".bbc.co.uk", "notgoogle.com", "my-google.com", "example.org");
                // Protects google.com and bbc.co.uk with their subdomains. google.com,
                // mail.google.com and .bbc.co.uk stay. notgoogle.com and my-google.com are
                // deleted, because a protected name must match whole labels, and example.org is
                // deleted too.
                var table = new CleaningTable("Cookies", "cookies", () => CookieHelper.BuildWhereClauseFromExcludedDomains(new[] { "google.com", "bbc.co.uk" }, "host_key"));
                var cleaning = new TableCleaningStrategy(browser, CleaningDataType.Cookies, new[] { table }, null);
                cleaning.Refresh();
                Assert.False(cleaning.IsCleaned);

                Assert.True(cleaning.CleanUp());
                // The rows are read back sorted, so the leading dot puts .bbc.co.uk first.
                Assert.Equal(new[] { ".bbc.co.uk", "google.com", "mail.google.com" }, SqlHelper.EnumerateQueryResults<string>(database, "SELECT host_key FROM cookies ORDER BY host_key", null));
                cleaning.Refresh();
                Assert.True(cleaning.IsCleaned);
                // Cleaning a profile that has no database does not create one.
                Assert.False(File.Exists(Path.Combine(dir.Path, "B", "Cookies")));
            }
        }

        [Fact]
        public void WhereClausesMayStartWithWhereOrBeEmpty()
        {
            using (var dir = new TempDir())
            {
                var browser = new TestBrowser(dir.Path, "A");
                var database = Cookies(Path.Combine(dir.Path, "A", "Cookies"), ".google.com", "mail.google.com", ".bbc.co.uk", "www.bbc.co.uk");
                // An empty list of protected domains gives a null where clause.
                Assert.Null(CookieHelper.BuildWhereClauseFromExcludedDomains(new string[0], "host_key"));

                // The clause may begin with WHERE itself; this one deletes both bbc hosts.
                var bbc = new TableCleaningStrategy(browser, CleaningDataType.Cookies, new[] { new CleaningTable("Cookies", "cookies", () => "WHERE host_key LIKE '%bbc%'") }, null);
                bbc.Refresh();
                Assert.False(bbc.IsCleaned);
                Assert.True(bbc.CleanUp());
                bbc.Refresh();
                Assert.True(bbc.IsCleaned);
                Assert.Equal(new[] { ".google.com", "mail.google.com" }, SqlHelper.EnumerateQueryResults<string>(database, "SELECT host_key FROM cookies", null));
                // A null domain list also gives a null clause, and the cleaning then deletes every
                // row.
                Assert.True(new TableCleaningStrategy(browser, CleaningDataType.Cookies, new[] { new CleaningTable("Cookies", "cookies", () => CookieHelper.BuildWhereClauseFromExcludedDomains(null, "host_key")) }, null).CleanUp());
                Assert.Empty(SqlHelper.EnumerateQueryResults<string>(database, "SELECT host_key FROM cookies", null));
            }
        }

        [Fact]
        public void SqlCommandCleaningRunsTheCommands()
        {
            using (var dir = new TempDir())
            {
                var browser = new TestBrowser(dir.Path, "A");
                var database = Path.Combine(dir.Path, "History");
                var missing = Path.Combine(dir.Path, "Missing");
                Sql(database, "CREATE TABLE urls(url TEXT); INSERT INTO urls VALUES('a'); INSERT INTO urls VALUES('b');");
                // The callback fills the list. Each command holds a database, the statements to
                // run and a SELECT over the same table, which finds rows before cleaning and none
                // after.
                var cleaning = new SqlCommandCleaningStrategy(browser, CleaningDataType.History, (commands, b) =>
                {
                    commands.Add(new CleaningCommand(database, "DELETE FROM urls; VACUUM;", "SELECT * FROM urls"));
                    // The database for this command does not exist, yet CleanUp still succeeds and
                    // the file is not created.
                    commands.Add(new CleaningCommand(missing, "DELETE FROM urls;", "SELECT * FROM urls"));
                }, null);
                cleaning.Refresh();
                Assert.False(cleaning.IsCleaned);

                Assert.True(cleaning.CleanUp());
                cleaning.Refresh();
                Assert.True(cleaning.IsCleaned);
                Assert.False(File.Exists(missing));
                // Two INSERTs report 2 changed rows, with the VACUUM run before them.
                Assert.Equal(2, SqlHelper.ExecuteNoQuerySqlCommand(database, "INSERT INTO urls VALUES('c'); INSERT INTO urls VALUES('d');", null, true));
                // A missing table makes the call log the error and return a negative number.
                Assert.True(SqlHelper.ExecuteNoQuerySqlCommand(database, "DELETE FROM nothing", new TestLog(), false) < 0);
            }
        }

        [Fact]
        public void MultiCleaningActsAsOneAndTakesItsRecommendationFromTheBrowser()
        {
            using (var dir = new TempDir())
            {
                var browser = new TestBrowser(dir.Path, "A");
                dir.File("A/one", "1");
                dir.File("A/two", "2");
                var multi = new TwoFileCleanings(browser, CleaningDataType.Cache);
                multi.Refresh();
                Assert.False(multi.IsCleaned);

                Assert.True(multi.CleanUp());
                multi.Refresh();
                Assert.True(multi.IsCleaned);
                Assert.Empty(Directory.GetFiles(Path.Combine(dir.Path, "A")));

                // With no stored recommendation, Cache gives true and Password false; storing
                // false for Cache through the browser's service changes the answer.
                Assert.True(multi.GetRecommendation());
                Assert.False(new TwoFileCleanings(browser, CleaningDataType.Password).GetRecommendation());
                browser.GetRecommendationService().SetCleaningRecommendation(CleaningDataType.Cache, false);
                Assert.False(multi.GetRecommendation());

                // one is now a folder. The first strategy, the folder one with type 9, fails, yet
                // the file two is still deleted by the second strategy.
                dir.File("A/one/x", "1");
                dir.File("A/two", "2");
                Assert.False(new FailingThenFileCleaning(browser).CleanUp());
                Assert.False(File.Exists(Path.Combine(dir.Path, "A", "two")));
            }
        }

        [Fact]
        public void CookieHostsAreMergedAndReducedToDomains()
        {
            using (var dir = new TempDir())
            {
                // Profile C has no Cookies database.
                var browser = new TestBrowser(dir.Path, "A", "B", "C");
                Cookies(Path.Combine(dir.Path, "A", "Cookies"), ".google.com", "mail.google.com", "www.bbc.co.uk", "a.b.example.org");
                Cookies(Path.Combine(dir.Path, "B", "Cookies"), "mail.google.com", "localhost");

                // A profile without a database gives no hosts rather than throwing.
                Assert.Empty(browser.Profiles[2].CookieProvider.GetDistinctHosts());
                // Hosts of all profiles are merged profile after profile, each profile's hosts in
                // sorted order, and B's mail.google.com is dropped as a duplicate.
                Assert.Equal(new[] { ".google.com", "a.b.example.org", "mail.google.com", "www.bbc.co.uk", "localhost" }, browser.CookieProvider.GetDistinctHosts());
                Assert.Equal(new[] { "bbc.co.uk", "example.org", "google.com", "localhost" }, browser.CookieProvider.GetDistinctDomains());
                Assert.Equal(new[] { "b.example.org", "google.com", "mail.google.com", "www.bbc.co.uk" }, browser.Profiles[0].CookieProvider.GetDistinctDomains(2));
            }
        }

        [Fact]
        public void ExtensionsAreCheckedInAllOrAnyProfile()
        {
            using (var dir = new TempDir())
            {
                var browser = new TestBrowser(dir.Path, "plain");
                // Three profiles: plain has no extension information, one has x installed and
                // active, and one has x installed only.
                browser.Profiles.Add(new ExtensionProfile { Installed = new[] { "x" }, Active = new[] { "x" } });
                browser.Profiles.Add(new ExtensionProfile { Installed = new[] { "x" } });
                var extensions = new BrowserExtensionInfoProvider(browser);

                // With true, every profile that has extension information must agree, and with
                // false any one is enough. The plain profile does not make the check over all
                // profiles fail.
                Assert.True(extensions.IsExtensionInstalled("x", true));
                Assert.False(extensions.IsExtensionActive("x", true));
                Assert.True(extensions.IsExtensionActive("x", false));
                Assert.False(extensions.IsExtensionInstalled("y", false));
            }
        }
    }
}
