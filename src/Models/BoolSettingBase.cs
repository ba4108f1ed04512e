/*
 * Base class for on/off browser settings that are stored under one name in every profile's setting
 * files. Settings form a tree: each constructor registers the new instance in its parent's
 * Children. A setting can only be changed while every ancestor is enabled and settable, and
 * switching to the recommendation cascades down to the children. Switch writes through the
 * protected WriteNewValue hook, re-reads through ReadCurrentValue and compares. Success is
 * therefore judged by what the profiles now hold, not by the write's return value.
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
    public abstract class BoolSettingBase : ISetting
    {
        protected readonly IBrowser _browser;
        protected readonly ICytaLin _log;
        public string Name { get; }
        public bool Value { get; set; }

        /// <summary>
        /// Integer view of Value for the shared ISetting interface: true is 1, false is 0, and
        /// assigning any nonzero value means true.
        /// </summary>
        public int IntValue
        {
            get => Value ? 1 : 0;

            set => Value = value != 0;
        }

        public bool FallbackValue { get; }
        public SettingType SettingType { get; }
        public Type ValueType { get; protected set; }
        public ISetting ParentSetting { get; }
        public List<ISetting> Children { get; }
        public bool HasToggle => true;

        protected BoolSettingBase(IBrowser browser, ISetting parentSetting, ICytaLin log, SettingType settingType,
            string name,
            bool fallbackValue)
        {
            Children = new List<ISetting>();
            _browser = browser;
            _log = log;
            if (parentSetting != null)
            {
                ParentSetting = parentSetting;
                parentSetting.Children.Add(this);
            }

            SettingType = settingType;
            Name = name;
            FallbackValue = fallbackValue;
            ValueType = typeof(BoolEnum);
        }

        public bool IsEnabled()
        {
            return Value;
        }

        public virtual bool IsSettable()
        {
            // Recurses up the chain. For example, a child of a disabled parent is not settable,
            // even if the parent itself is settable.
            return ParentSetting == null || (ParentSetting.IsEnabled() && ParentSetting.IsSettable());
        }

        public void Refresh()
        {
            Value = ReadCurrentValue();
        }

        public Result Toggle()
        {
            return Switch(IsEnabled() ? 0 : 1);
        }

        public Result Switch(int newValue)
        {
            // No change is attempted while the browser is running; callers get BrowserActive
            // instead of Failed.
            if (_browser.IsActive())
            {
                return Result.BrowserActive;
            }

            try
            {
                WriteNewValue(newValue != 0);
                Refresh();
                // After re-reading, IntValue is 0 or 1. Success means the requested value is what
                // the profiles now report.
                return newValue == IntValue ? Result.Successful : Result.Failed;
            }
            catch (Exception ex)
            {
                _log?.Debug($"Suppressed exception switching '{Name}'. Returning `false`...", ex);
                return Result.Failed;
            }
        }

        public Result SwitchToRecommendation()
        {
            if (!IsSettable())
            {
                return Result.Failed;
            }

            // GetRecommendation returns an object, which is unboxed to bool here. This setting
            // must switch successfully before any child is touched.
            var switchResult = Switch((bool)GetRecommendation() ? 1 : 0);
            if (switchResult == Result.Successful)
            {
                // ToList makes every child switch before All checks the results, so one failing
                // child does not stop its siblings.
                return Children.Select(c => c.SwitchToRecommendation()).ToList().All(result => result == Result.Successful)
                    ? Result.Successful
                    : Result.Failed;
            }

            return switchResult;
        }

        public object GetRecommendation(bool skipCache = false)
        {
            return _browser.GetRecommendationService().GetBoolRecommendation(SettingType, skipCache);
        }

        public bool IsSetToRecommendation(bool skipCache = false)
        {
            if (!IsSettable())
            {
                // A setting that is not settable reports its parent's answer; with no parent the
                // answer is false.
                return ParentSetting?.IsSetToRecommendation(skipCache) ?? false;
            }

            return Value == (bool)GetRecommendation(skipCache);
        }

        /// <summary>
        /// Writes the a value without checking the validity of this setting.
        /// </summary>
        protected virtual bool WriteNewValue(bool newValue)
        {
            return ProfileSettingHelper.WriteBoolSettingToAllProfileSettingFiles(_browser, Name, newValue);
        }

        protected virtual bool ReadCurrentValue()
        {
            var currentValue =
                ProfileSettingHelper.GetBoolSettingValueFromAllProfileSettingFiles(_browser, Name, FallbackValue);
            if (currentValue != null)
            {
                return (bool)currentValue;
            }

            // When no profile holds a value, the opposite of the recommendation is assumed, so an
            // unset setting counts as not matching the recommendation.
            return !(bool)GetRecommendation();
        }
    }
}
