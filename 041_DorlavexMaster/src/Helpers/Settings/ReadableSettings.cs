/*
 * Reads a setting value by name and returns an empty string both for names in the hidden system
 * list and for names that are not found, so a caller cannot tell hidden settings from missing
 * ones.
 */
using System.Linq;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Contexts;

namespace Dorlavex.Master.Helpers.Settings
{
    public class ReadableSettings : ISettingsReader
    {
        public ReadableSettings(ISettingContext readableSettings)
        {
            Settings = readableSettings;
        }

        public ISettingContext Settings { get; }

        public string GetSettingValue(string settingName)
        {
            if (SystemSettings.HiddenSystemSettings.Contains(settingName))
            {
                return string.Empty;
            }


            // The name match is exact, and SingleOrDefault throws if two settings share the name.
            var setting = Settings.GetSettings().SingleOrDefault(s => s.Name == settingName);

            if (setting != null)
            {
                return setting.Value;
            }

            return string.Empty;
        }
    }
}
