namespace Dorlavex.Cloud.Settings.Read
{
	/// <summary>
	/// Reads the global setting named "DorlavexURL".
	/// </summary>
	public class DorlavexUrlSetting : DorlavexCloudSetting
	{
		public DorlavexUrlSetting(ICloudGlobalSettingValueProvider settingRepository) : base(settingRepository, "DorlavexURL") { }
	}
}
