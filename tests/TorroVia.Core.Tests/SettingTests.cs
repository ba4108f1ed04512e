/*
 * Tests settings built on BoolSettingBase and IntSettingBase over a TestBrowser with two profiles,
 * A and B, along with RecommendationService storage and the value-type helpers. Each test
 * refreshes the settings from the Preferences files, changes them, then checks both the setting
 * objects and the raw JSON read back through Read. Child settings are linked by passing a parent,
 * and the tests expect a parent's SwitchToRecommendation to take its children along.
 * Recommendations go through StorageEndpoint into a JSON file in the test folder, and several
 * service instances share that one file.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TorroVia.Core.Endpoint;
using TorroVia.Core.Enums;
using TorroVia.Core.Helper;
using TorroVia.Core.Interfaces;
using TorroVia.Core.Models;
using TorroVia.Core.Models.Storage;
using TorroVia.Core.Service;
using Xunit;

namespace TorroVia.Core.Tests
{
    public class BoolSetting : BoolSettingBase
    {
        /// <summary>
        /// Only browser, parent, type and name vary. The remaining base arguments are null and
        /// false for every setting built here.
        /// </summary>
        public BoolSetting(IBrowser browser, SettingType type, string name, ISetting parent = null)
            : base(browser, parent, null, type, name, false) { }
    }

    public class IntSetting : IntSettingBase
    {
        /// <summary>
        /// enabledValue is what callers pass per test. The default is fixed at 0, the value that
        /// Toggle from 2 is expected to write.
        /// </summary>
        public IntSetting(IBrowser browser, SettingType type, string name, int enabledValue)
            : base(browser, null, null, type, name, 0, enabledValue) { }
    }

    public class SettingTests
    {
        /// <summary>
        /// Both profiles get their own Preferences content, so tests can make them agree or
        /// disagree.
        /// </summary>
        private static TestBrowser BrowserWith(TempDir dir, string preferencesA, string preferencesB)
        {
            var browser = new TestBrowser(dir.Path, "A", "B");
            dir.File("A/Preferences", preferencesA);
            dir.File("B/Preferences", preferencesB);
            return browser;
        }

        /// <summary>
        /// Reads the file directly and ignores the setting objects. SelectToken follows a dotted
        /// path such as "ref.policy".
        /// </summary>
        private static JToken Read(TempDir dir, string profile, string path) =>
            JObject.Parse(File.ReadAllText(Path.Combine(dir.Path, profile, "Preferences"))).SelectToken(path);

        [Fact]
        public void SettingsAreReadFromAndWrittenToEveryProfile()
        {
            using (var dir = new TempDir())
            {
                var browser = BrowserWith(dir, "{\"dnt\":false,\"ref\":{\"policy\":1}}", "{\"dnt\":false,\"ref\":{\"policy\":1}}");
                var dnt = new BoolSetting(browser, SettingType.DoNotTrack, "dnt");
                var referrer = new IntSetting(browser, SettingType.ReferrerHeader, "ref.policy", 1);
                // Value and IntValue reflect the files only after Refresh.
                dnt.Refresh();
                referrer.Refresh();
                Assert.False(dnt.Value);
                Assert.Equal(1, referrer.IntValue);

                Assert.Equal(Result.Successful, dnt.Toggle());
                Assert.Equal(Result.Successful, referrer.Switch(2));
                Assert.True(dnt.Value);
                Assert.Equal(2, referrer.IntValue);
                // A single Toggle must reach both profiles' files.
                Assert.True((bool)Read(dir, "A", "dnt") && (bool)Read(dir, "B", "dnt"));
                Assert.Equal(2, (int)Read(dir, "B", "ref.policy"));
                Assert.Equal(Result.Successful, referrer.Toggle());
                Assert.Equal(0, (int)Read(dir, "A", "ref.policy"));

                // While the browser is active, every switch is expected to return BrowserActive
                // and leave the files as they were.
                browser.Active = true;
                Assert.Equal(Result.BrowserActive, dnt.Switch(0));
                Assert.Equal(Result.BrowserActive, referrer.Switch(1));
                Assert.True((bool)Read(dir, "A", "dnt"));
                Assert.Equal(0, (int)Read(dir, "A", "ref.policy"));
            }
        }

        [Fact]
        public void ProfilesThatDisagreeReadAsTheOppositeOfTheRecommendation()
        {
            using (var dir = new TempDir())
            {
                // Profile A and profile B disagree on each key. DoNotTrack's default
                // recommendation is false, as shown in RecommendationsAreKeptInStorage, so "dnt"
                // is expected to read true.
                var browser = BrowserWith(dir, "{\"dnt\":true,\"pw\":true,\"ref\":2}", "{\"dnt\":false,\"pw\":false,\"ref\":0}");
                var dnt = new BoolSetting(browser, SettingType.DoNotTrack, "dnt");
                var passwords = new BoolSetting(browser, SettingType.SavePasswords, "pw");
                var referrer = new IntSetting(browser, SettingType.ReferrerHeader, "ref", 1);
                dnt.Refresh();
                passwords.Refresh();
                referrer.Refresh();

                Assert.True(dnt.Value);
                Assert.False(passwords.Value);
                Assert.Equal(1, referrer.IntValue);
            }
        }

        [Fact]
        public void SwitchToRecommendationTakesTheChildrenAlong()
        {
            using (var dir = new TempDir())
            {
                var browser = BrowserWith(dir, "{\"pw\":false,\"fill\":true}", "{\"pw\":false,\"fill\":true}");
                var passwords = new BoolSetting(browser, SettingType.SavePasswords, "pw");
                var autoFill = new BoolSetting(browser, SettingType.AutoFillLogins, "fill", passwords);
                passwords.Refresh();
                autoFill.Refresh();

                // While the parent "pw" is false, the child cannot be set, and its own switch to
                // recommendation is expected to fail.
                Assert.False(autoFill.IsSettable());
                Assert.False(autoFill.IsSetToRecommendation());
                Assert.Equal(Result.Failed, autoFill.SwitchToRecommendation());

                // Switching the parent also sets the child: "fill" becomes false in both profiles,
                // as B's file shows.
                Assert.Equal(Result.Successful, passwords.SwitchToRecommendation());
                Assert.True(passwords.Value);
                Assert.False(autoFill.Value);
                Assert.True(passwords.IsSetToRecommendation());
                Assert.True(autoFill.IsSetToRecommendation());
                Assert.False((bool)Read(dir, "B", "fill"));

                // "fill" now holds a bool, so the "fill.deep" child cannot be written, and the
                // parent is expected to return Failed. A's "fill" is still expected to become
                // false.
                dir.File("A/Preferences", "{\"pw\":true,\"fill\":true}");
                var parent = new BoolSetting(browser, SettingType.SavePasswords, "pw");
                new BoolSetting(browser, SettingType.DomCookies, "fill.deep", parent);
                new BoolSetting(browser, SettingType.AutoFillLogins, "fill", parent);
                parent.Refresh();
                Assert.Equal(Result.Failed, parent.SwitchToRecommendation());
                Assert.False((bool)Read(dir, "A", "fill"));
            }
        }

        [Fact]
        public void RecommendationsAreKeptInStorage()
        {
            using (var dir = new TempDir())
            {
                // Each call returns a new service over the same rec.json, which lets the test
                // compare cached values with stored ones.
                RecommendationService NewService() =>
                    new RecommendationService(null, new StorageEndpoint<RecommendationStorage>(null, dir.Path, "rec.json"));
                var service = NewService();
                var other = NewService();
                Assert.True(service.GetBoolRecommendation(SettingType.BlockPopups));
                Assert.False(service.GetBoolRecommendation(SettingType.DoNotTrack));
                Assert.Equal(2, service.GetIntRecommendation(SettingType.TrackingPrevention));
                // An int lookup for a type without an int recommendation is expected to return -1.
                Assert.Equal(-1, service.GetIntRecommendation(SettingType.DoNotTrack));
                Assert.False(service.GetCleaningRecommendation(CleaningDataType.Password));
                Assert.True(service.GetCleaningRecommendation(CleaningDataType.Cache));

                service.SetBoolRecommendation(SettingType.BlockPopups, false);
                service.SetIntRecommendation(SettingType.TrackingPrevention, 3);
                service.SetCleaningRecommendation(CleaningDataType.Cache, false);

                var stored = JObject.Parse(File.ReadAllText(Path.Combine(dir.Path, "rec.json")));
                // Stored keys are the setting type names in lower case.
                Assert.False((bool)stored["BoolRecommendations"]["blockpopups"]);
                Assert.Equal(3, (int)stored["IntRecommendations"]["trackingprevention"]);
                // other read BlockPopups before the change, so it keeps the old true until
                // skipCache forces a read from the file.
                Assert.True(other.GetBoolRecommendation(SettingType.BlockPopups));
                Assert.False(other.GetBoolRecommendation(SettingType.BlockPopups, skipCache: true));
                Assert.Equal(3, other.GetIntRecommendation(SettingType.TrackingPrevention, skipCache: true));
                var reloaded = NewService();
                Assert.False(reloaded.GetBoolRecommendation(SettingType.BlockPopups));
                Assert.Equal(3, reloaded.GetIntRecommendation(SettingType.TrackingPrevention));
                Assert.False(reloaded.GetCleaningRecommendation(CleaningDataType.Cache));

                // The reset is expected to rewrite the file, since new instances see the defaults.
                reloaded.ResetToDefault();
                Assert.True(reloaded.GetBoolRecommendation(SettingType.BlockPopups));
                Assert.Equal(2, NewService().GetIntRecommendation(SettingType.TrackingPrevention));
                Assert.True(NewService().GetCleaningRecommendation(CleaningDataType.Cache, skipCache: true));

                // A file whose dictionaries are all null must still produce the default values.
                dir.File("rec.json", "{\"BoolRecommendations\":null,\"CleaningRecommendations\":null,\"IntRecommendations\":null}");
                Assert.Equal(2, NewService().GetIntRecommendation(SettingType.TrackingPrevention));
            }
        }

        [Fact]
        public void ValueTypesDecideWhetherASettingToggles()
        {
            using (var dir = new TempDir())
            {
                var browser = new TestBrowser(dir.Path, "A");
                // Whether a setting has a toggle depends on its SettingType: ReferrerHeader has a
                // multi-valued enum as its ValueType, so it has no toggle.
                Assert.True(new IntSetting(browser, SettingType.DoNotTrack, "x", 1).HasToggle);
                var referrer = new IntSetting(browser, SettingType.ReferrerHeader, "x", 1);
                Assert.False(referrer.HasToggle);
                Assert.Equal(typeof(ReferrerHeaderState), referrer.ValueType);
                // TrackingPrevention is expected to offer exactly the values 0 to 3.
                Assert.Equal(new[] { 0, 1, 2, 3 }, PossibleValuesHelper.GetValueList(PossibleValuesHelper.GetValueType(SettingType.TrackingPrevention)).ToArray());
                Assert.False(SettingType.Cookies.IsBoolSetting());
                Assert.True(SettingType.SaveHistory.IsBoolSetting());
            }
        }

        [Fact]
        public void StorageEndpointGivesAFreshObjectForAMissingOrBrokenFileAndRefusesNull()
        {
            using (var dir = new TempDir())
            {
                var log = new TestLog();
                var endpoint = new StorageEndpoint<RecommendationStorage>(log, dir.Path, "rec.json");
                // With no file, Read returns a new object whose dictionaries are empty rather than
                // null.
                Assert.Empty(endpoint.Read().BoolRecommendations);

                dir.File("rec.json", "{ not json");
                Assert.NotNull(endpoint.Read().IntRecommendations);
                // Broken JSON is expected to produce one log line and still give a usable object.
                Assert.Single(log.Lines);

                // Writing null is refused and leaves the existing file untouched.
                Assert.False(endpoint.Write(null));
                Assert.Equal("{ not json", File.ReadAllText(Path.Combine(dir.Path, "rec.json")));
            }
        }
    }
}
