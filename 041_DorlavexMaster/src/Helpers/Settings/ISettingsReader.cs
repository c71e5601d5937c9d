/*
 * Looks up one setting's value by name, returned as a string.
 */
namespace Dorlavex.Master.Helpers.Settings
{
    public interface ISettingsReader
    {
        string GetSettingValue(string settingName);
    }
}
