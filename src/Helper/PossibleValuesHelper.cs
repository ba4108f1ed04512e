/*
 * Gives the type of value each setting takes, and lists that type's enum members as integers, for
 * example to offer the possible choices.
 */
using TorroVia.Core.Enums;
using System;
using System.Collections.Generic;

namespace TorroVia.Core.Helper
{
    public static class PossibleValuesHelper
    {
        /// <summary>
        /// Settings with more than two states map to their own enum, and every other setting,
        /// including unknown ones, maps to BoolEnum (0 and 1).
        /// </summary>
        public static Type GetValueType(SettingType settingType)
        {
            switch (settingType)
            {
                case SettingType.ReferrerHeader:
                    return typeof(ReferrerHeaderState);
                case SettingType.TrackingProtection:
                    return typeof(TrackingProtectionState);
                case SettingType.TrackingContent:
                    return typeof(TrackingProtectionContentState);
                case SettingType.TrackingPrevention:
                    return typeof(TrackingPreventionState);
                case SettingType.Cookies:
                    return typeof(TrackingProtectionCookiesState);
                default:
                    return typeof(BoolEnum);
            }
        }

        public static IEnumerable<int> GetValueList(Type type)
        {
            var states = Enum.GetValues(type);
            var valueList = new List<int>();
            // Declaring the loop variable as int unboxes each value, which works only for enums
            // with an int underlying type; TrackingPreventionState gives 0, 1, 2, 3.
            foreach(int state in states)
            {
                valueList.Add(state);
            }
            return valueList;
        }
    }
}
