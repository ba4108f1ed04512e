using System.Text;

namespace TorroVia.Core.Interfaces {
    public interface ISettingFile {
        string FullPath { get; }
        string Content { get; }
        Encoding Encoding { get; }
        bool ContentLoaded { get; }

        /// <summary>
        /// Set bool value of the setting
        /// </summary>
        /// <param name="settingName">name of the setting</param>
        /// <param name="value">value for the setting</param>
        /// <returns>If the operation was successful</returns>
        bool WriteBoolSetting(string settingName, bool value);

        /// <summary>
        /// Read the bool value of the setting 
        /// </summary>
        /// <param name="settingName">name of the setting</param>
        /// <param name="fallbackValue">value to be returned if an error occurs</param>
        /// <returns>value of the setting or fallback value if it fails</returns>
        bool ReadBoolSetting(string settingName, bool fallbackValue);

        /// <summary>
        /// Get string value of preference 
        /// </summary>
        /// <param name="settingName">name of the setting</param>
        /// <param name="fallbackValue">value to be returned if an error occurs</param>
        /// <returns>string value of preference or fallback value if it fails</returns>
        string ReadStringSetting(string settingName, string fallbackValue);

        /// <summary>
        /// Get int value of preference 
        /// </summary>
        /// <param name="settingName">name of the setting</param>
        /// <param name="fallbackValue">value to be returned if an error occurs</param>
        /// <returns>int value of preference or fallback value if it fails</returns>
        int ReadIntSetting(string settingName, int fallbackValue);

        /// <summary>
        /// Set int value of preference 
        /// </summary>
        /// <param name="settingName">name of the setting</param>
        /// <param name="value">value for the setting</param>
        /// <returns>If the operation was successful</returns>
        bool WriteIntSetting(string settingName, int value);

        /// <summary>
        /// Set string value of preference 
        /// </summary>
        /// <param name="settingName">name of the setting</param>
        /// <param name="value">value for the setting</param>
        /// <returns>If the operation was successful</returns>
        bool WriteStringSetting(string settingName, string value);

        bool RemoveSetting(string settingName);
    }
}
