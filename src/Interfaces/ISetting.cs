using System;
using System.Collections.Generic;
using TorroVia.Core.Enums;

namespace TorroVia.Core.Interfaces {
    public interface ISetting {
        /// <summary>
        /// Gets the type of setting. Used to handle the setting accordingly
        /// </summary>
        SettingType SettingType { get;}
        /// <summary>
        /// Get the parent setting. Returns the setting itself, if setting has no parent
        /// </summary>
        ISetting ParentSetting { get; }
        /// <summary>
        /// Get all the children of the setting. A combobox for example could have 3 children (the options) 
        /// If the setting has no children it returns an empty list
        /// </summary>
        List<ISetting> Children { get; }
        /// <summary>
        /// The type of the value of the setting
        /// </summary>
        Type ValueType { get; }
        /// <summary>
        /// Checks if the setting can be turned on or off. Returns true if the setting can be turned on or off, otherwise false 
        /// </summary>
        bool HasToggle { get; }
        /// <summary>
        /// If the value is of type int, it returns the value. Otherwise it returns 0
        /// </summary>
        int IntValue { get; }
        /// <summary>
        /// Checks if a setting is set to its recommended value
        /// </summary>
        bool IsSetToRecommendation(bool skipCache = false);
        /// <summary>
        /// Get the recommended value for the setting. Returns null if no recommendation exists
        /// </summary>
        object GetRecommendation(bool skipCache = false);
        /// <summary>
        /// Toggles a bool setting. Returns Success if search was successful, otherwise returns Failed
        /// </summary>
        Result Toggle();
        /// <summary>
        /// Switches an int setting to a new value. Returns Success if search was successful, otherwise returns Failed
        /// </summary>
        Result Switch(int newValue);
        /// <summary>
        /// Switch the setting to the recommended settings. Returns Success if search was successful, otherwise returns Failed
        /// </summary>
        Result SwitchToRecommendation();
        /// <summary>
        /// Checks if a setting is active. Returns true if setting is active, otherwise returns false
        /// </summary>
        bool IsEnabled();
        /// <summary>
        /// Checks whether a setting is switchable. Returns ture if setting is disable (e.g. by Group policies), otherwise returns false
        /// </summary>
        bool IsSettable();

        void Refresh();
    }
}
