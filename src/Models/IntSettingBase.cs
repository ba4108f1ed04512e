/*
 * Base class for browser settings stored as integers, whose allowed values come from an enum type
 * chosen by the setting type. It shares the tree behaviour of the boolean settings: the
 * constructor registers the instance in its parent's Children, and SwitchToRecommendation cascades
 * to children only after its own switch succeeds. Switch writes, re-reads and compares. "Enabled"
 * means any value other than DisabledValue, and Toggle moves between DisabledValue and
 * EnabledValue. Unlike the boolean base, IsSettable is true unless a subclass overrides it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorroVia.Core.Enums;
using TorroVia.Core.Helper;
using TorroVia.Core.Interfaces;
using CytaLin.Commons.Interfaces;

namespace TorroVia.Core.Models
{
    public abstract class IntSettingBase : ISetting
    {
        /// <summary>
        /// Toggle switches to this value when the setting is disabled; DisabledValue, which
        /// defaults to 0, is the target otherwise.
        /// </summary>
        protected readonly int EnabledValue;
        protected readonly int DisabledValue;
        protected readonly IBrowser _browser;
        protected readonly ICytaLin _log;
        public string Name { get; }
        public int IntValue { get; set; }
        public int FallbackValue { get; }
        public SettingType SettingType { get; }
        public Type ValueType { get; protected set; }
        public ISetting ParentSetting { get; }
        public List<ISetting> Children { get; }
        /// <summary>
        /// Only enums with at most two members get a toggle. With three or more values, the setting
        /// has to be switched to a specific value.
        /// </summary>
        public bool HasToggle => Enum.GetValues(ValueType).Length <= 2;

        protected IntSettingBase(IBrowser browser, ISetting parentSetting, ICytaLin log, SettingType settingType,
            string name, int fallbackValue, int enabledValue, int disabledValue = 0)
        {
            _browser = browser;
            Children = new List<ISetting>();
            if (parentSetting != null)
            {
                ParentSetting = parentSetting;
                parentSetting.Children.Add(this);
            }

            _log = log;
            SettingType = settingType;
            Name = name;
            FallbackValue = fallbackValue;
            ValueType = PossibleValuesHelper.GetValueType(settingType);
            EnabledValue = enabledValue;
            DisabledValue = disabledValue;
        }

        public bool IsEnabled()
        {
            // Example: with DisabledValue 0, a stored 2 and a stored 1 both count as enabled.
            return IsEnabledValue(IntValue);
        }

        public virtual bool IsSettable()
        {
            return true;
        }

        public void Refresh()
        {
            IntValue = ReadCurrentValue();
        }

        public Result Toggle()
        {
            // Example: with EnabledValue 2 and DisabledValue 0, a current value of 1 is enabled,
            // so Toggle switches to 0; from 0 it switches to 2.
            return Switch(IsEnabled() ? DisabledValue : EnabledValue);
        }

        public Result Switch(int newValue)
        {
            if (_browser.IsActive())
            {
                return Result.BrowserActive;
            }

            try
            {
                WriteNewValue(newValue);
                Refresh();
                // Compared after re-reading, so a value the profiles did not keep reports Failed
                // even if the write returned true.
                return newValue == IntValue ? Result.Successful : Result.Failed;
            }
            catch (Exception ex)
            {
                _log?.Debug($"Suppressed exception toggling '{Name}'. Returning `Failed`...", ex);
                return Result.Failed;
            }
        }

        public object GetRecommendation(bool skipCache = false)
        {
            return _browser.GetRecommendationService().GetIntRecommendation(SettingType, skipCache);
        }

        public bool IsSetToRecommendation(bool skipCache = false)
        {
            if (!IsSettable())
            {
                // Reached only when a subclass overrides IsSettable. The parent's answer is used,
                // or false when there is no parent.
                return ParentSetting?.IsSetToRecommendation(skipCache) ?? false;
            }

            return IntValue == (int)GetRecommendation(skipCache);
        }

        public Result SwitchToRecommendation()
        {
            if (!IsSettable())
            {
                return Result.Failed;
            }

            var switchResult = Switch((int)GetRecommendation());
            if (switchResult == Result.Successful)
            {
                // ToList runs every child's switch before All inspects the results.
                return Children.Select(c => c.SwitchToRecommendation()).ToList().All(result => result == Result.Successful)
                    ? Result.Successful
                    : Result.Failed;
            }

            return switchResult;
        }

        /// <summary>
        /// Writes the a value without checking the validity of this setting.
        /// </summary>
        protected virtual bool WriteNewValue(int newValue)
        {
            return ProfileSettingHelper.WriteIntSettingToAllProfileSettingFiles(_browser, Name, newValue);
        }

        protected virtual int ReadCurrentValue()
        {
            var currentValue =
                ProfileSettingHelper.GetIntSettingValueFromAllProfileSettingFiles(_browser, Name, FallbackValue);
            if (currentValue != null)
            {
                return (int)currentValue;
            }

            // Without a stored value, the first allowed value that differs from the recommendation
            // is assumed, so the setting reports as not set to the recommendation. Example: values
            // {0, 1, 2} with recommendation 0 give 1; if no value differs, FirstOrDefault returns
            // 0.
            var possibleValues = PossibleValuesHelper.GetValueList(ValueType);
            return possibleValues.FirstOrDefault(x => x != (int)GetRecommendation());
        }

        /// <summary>
        /// Virtual; the default treats only DisabledValue as off.
        /// </summary>
        protected virtual bool IsEnabledValue(int value)
        {
            return value != DisabledValue;
        }
    }
}
