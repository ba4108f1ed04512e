/*
 * Extension methods that apply one setting across every profile settings file of a browser. The
 * reads collapse the per-file values to a single answer. The writes report whether every file
 * accepted the value.
 */
using TorroVia.Core.Interfaces;
using System.Linq;

namespace TorroVia.Core.Helper
{
    public static class ProfileSettingHelper
    {
        /// <summary>
        /// Each file is read with the fallback, and duplicates are removed. Only a value shared by
        /// all files is returned, so true and false give null, and no files at all also give null.
        /// </summary>
        public static bool? GetBoolSettingValueFromAllProfileSettingFiles(this IBrowser browser, string settingName, bool fallbackValue)
        {
            var resultsFromSettingFiles = browser.GetAllProfileSettingFiles().Select(x => x.ReadBoolSetting(settingName, fallbackValue)).Distinct();
            if (resultsFromSettingFiles.Count() == 1)
                return resultsFromSettingFiles.First();
            return null;
        }

        public static string GetStringSettingValueFromAllProfileSettingFiles(this IBrowser browser, string settingName, string fallbackValue)
        {
            // A null value shared by all files also returns null, the same result as files that
            // disagree.
            var resultsFromSettingFiles = browser.GetAllProfileSettingFiles().Select(x => x.ReadStringSetting(settingName, fallbackValue)).Distinct();
            if (resultsFromSettingFiles.Count() == 1)
                return resultsFromSettingFiles.First();
            return null;
        }

        public static int? GetIntSettingValueFromAllProfileSettingFiles(this IBrowser browser, string settingName, int fallbackValue)
        {
            var resultsFromSettingFiles = browser.GetAllProfileSettingFiles().Select(x => x.ReadIntSetting(settingName, fallbackValue)).Distinct();
            if (resultsFromSettingFiles.Count() == 1)
                return resultsFromSettingFiles.First();
            return null;
        }

        /// <summary>
        /// ToList runs the write on every file before checking, so one failed file does not stop
        /// the rest. With no files the result is true.
        /// </summary>
        public static bool WriteBoolSettingToAllProfileSettingFiles(this IBrowser browser, string settingName, bool value)
        {
            return browser.GetAllProfileSettingFiles().Select(x => x.WriteBoolSetting(settingName, value)).ToList().All(written => written);
        }

        public static bool WriteStringSettingToAllProfileSettingFiles(this IBrowser browser, string settingName, string value)
        {
            return browser.GetAllProfileSettingFiles().Select(x => x.WriteStringSetting(settingName, value)).ToList().All(written => written);
        }

        public static bool WriteIntSettingToAllProfileSettingFiles(this IBrowser browser, string settingName, int value)
        {
            return browser.GetAllProfileSettingFiles().Select(x => x.WriteIntSetting(settingName, value)).ToList().All(written => written);
        }
    }
}
