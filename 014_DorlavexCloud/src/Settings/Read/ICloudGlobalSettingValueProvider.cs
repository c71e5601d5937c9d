namespace Dorlavex.Cloud.Settings.Read
{
	/// <summary>
	/// Reads a global cloud setting (one with no organisation and no user) by name; null when none
	/// is stored.
	/// </summary>
	public interface ICloudGlobalSettingValueProvider
	{
		string GetSettingValueOrDefault(string name);
	}
}
