/*
 * Reads and writes single named values in a JSON setting file through JsonHelper. Every read and
 * write first reloads the file via LoadContent, so changes made on disk since construction are
 * seen. Reads fall back to the caller's value when the path is blank or JsonHelper returns null.
 * Writes return false when the path is blank or anything throws. Removing settings and writing
 * strings throw NotSupportedException.
 */
using System;
using TorroVia.Core.Helper;
using CytaLin.Commons.Interfaces;

namespace TorroVia.Core.Models
{
    public class JsonSettingFile : SettingFile
    {
        /// <summary>
        /// Content and encoding are loaded eagerly, so ContentLoaded is meaningful right after
        /// construction and the original encoding is available for later writes.
        /// </summary>
        public JsonSettingFile(string fullPath, ICytaLin log) : base(fullPath, log,
            FileHelper.LoadFileContent(fullPath, log))
        {
        }

        public override bool ReadBoolSetting(string settingName, bool fallbackValue)
        {
            if (string.IsNullOrWhiteSpace(FullPath))
            {
                return fallbackValue;
            }

            if (!string.IsNullOrWhiteSpace(FullPath))
            {
                // A null result from JsonHelper yields the fallback value.
                var result = JsonHelper.GetValuefromJson<bool>(LoadContent(), settingName);
                if (result == null)
                {
                    return fallbackValue;
                }

                return (bool)result;
            }

            return fallbackValue;
        }

        public override int ReadIntSetting(string settingName, int fallbackValue)
        {
            if (string.IsNullOrWhiteSpace(FullPath))
            {
                return fallbackValue;
            }

            if (!string.IsNullOrWhiteSpace(FullPath))
            {
                var result = JsonHelper.GetValuefromJson<int>(LoadContent(), settingName);
                if (result == null)
                {
                    return fallbackValue;
                }

                return (int)result;
            }

            return fallbackValue;
        }

        public override string ReadStringSetting(string settingName, string fallbackValue)
        {
            if (string.IsNullOrWhiteSpace(FullPath))
            {
                return fallbackValue;
            }

            string result;
            if (!string.IsNullOrWhiteSpace(FullPath))
            {
                result = JsonHelper.GetStringValuefromJson(LoadContent(), settingName);
                if (result == null)
                {
                    return fallbackValue;
                }
            }
            else
            {
                result = fallbackValue;
            }

            return result;
        }

        public override bool RemoveSetting(string settingName)
        {
            throw new NotSupportedException();
        }

        public override bool WriteBoolSetting(string settingName, bool value)
        {
            if (string.IsNullOrWhiteSpace(FullPath))
            {
                return false;
            }

            try
            {
                // The value is set in the freshly loaded text, and the full result replaces the
                // whole file.
                var newContent = JsonHelper.SetBoolValueInJson(LoadContent(), settingName, value);
                return WriteNewContentToSettingFile(newContent);
            }
            catch (Exception ex)
            {
                // Errors from JsonHelper or from writing are logged and turned into false rather
                // than propagated.
                _log?.Error("Error while setting bool value", ex);
                return false;
            }
        }

        public override bool WriteIntSetting(string settingName, int value)
        {
            if (string.IsNullOrWhiteSpace(FullPath))
            {
                return false;
            }

            try
            {
                var newContent = JsonHelper.SetIntValueInJson(LoadContent(), settingName, value);
                return WriteNewContentToSettingFile(newContent);
            }
            catch (Exception ex)
            {
                _log?.Error("Error while setting int value", ex);
                return false;
            }
        }

        public override bool WriteStringSetting(string settingName, string value)
        {
            throw new NotSupportedException();
        }
    }
}
