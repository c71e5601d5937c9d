/*
 * Reads and edits one settings collection taken from an IManageableSettings source once, in the
 * constructor; every later change is made to that collection, and new entries come from the
 * source's CreateSetting. The boolean helpers compare names ignoring case, while Update matches
 * names exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Helpers.Settings
{
    public class SettingsManager<T> where T : ISetting
    {
        public SettingsManager(IManageableSettings<T> settingsInstance)
        {
            ManagedEntity = settingsInstance;
            Settings = settingsInstance.GetSettings();
        }

        private IManageableSettings<T> ManagedEntity { get; }

        private ICollection<T> Settings { get; }

        /// <summary>
        /// Returns true only when the value is "true" in any casing, so "1" or "yes" read as false;
        /// a missing setting gives defaultValue. SingleOrDefault throws if two names differ only by
        /// case.
        /// </summary>
        public bool GetBooleanSetting(string settingName, bool defaultValue = false)
        {
            var setting = Settings.SingleOrDefault(GetTester(settingName));

            if (setting != null)
            {
                return setting.Value?.ToLowerInvariant() == bool.TrueString.ToLowerInvariant();
            }

            return defaultValue;
        }

        public void SetBooleanSetting(string settingName, bool value)
        {
            if (value == true)
            {
                CreateOrSetSetting(settingName, bool.TrueString);
            }
            else
            {
                CreateOrSetSetting(settingName, bool.FalseString);
            }
        }

        /// <summary>
        /// A blank or whitespace value removes an existing entry, and a non-blank value updates or
        /// adds one. The match is case-sensitive, so with "Theme" stored, Update("theme", "x") adds
        /// a second entry.
        /// </summary>
        public void Update(string settingName, string value)
        {
            var existingValue = Settings.FirstOrDefault(s => s.Name == settingName);

            if (!string.IsNullOrWhiteSpace(value))
            {
                if (existingValue == null)
                {
                    Settings.Add(ManagedEntity.CreateSetting(settingName, value));
                }
                else
                {
                    existingValue.Value = value;
                }
            }
            else if (existingValue != null)
            {
                Settings.Remove(existingValue);
            }
        }

        /// <summary>
        /// Any and Single use the same case-insensitive test, so Single finds the entry that Any
        /// saw, and it throws if several names differ only by case.
        /// </summary>
        private void CreateOrSetSetting(string settingName, string value)
        {
            if (Settings.Any(GetTester(settingName)))
            {
                var existing = Settings.Single(GetTester(settingName));

                existing.Value = value;
            }
            else
            {
                var newSetting = ManagedEntity.CreateSetting(settingName, value);
                Settings.Add(newSetting);
            }
        }

        /// <summary>
        /// Both sides are lowered with the invariant culture, so the comparison does not depend on
        /// the current locale.
        /// </summary>
        private Func<T, bool> GetTester(string settingNameToLookFor)
        {
            return (setting) => setting.Name.ToLowerInvariant() == settingNameToLookFor.ToLowerInvariant();
        }
    }
}
