/*
 * Adds creation of a setting from a name and value to the readable settings.
 */
namespace Dorlavex.Master.Helpers.Settings
{
    public interface IManageableSettings<T> : IReadableSettings<T> where T : ISetting
	{
		T CreateSetting(string name, string value);
	}
}
