/*
 * Typed counterpart of the cloud setting base: the raw string still comes from looking up Name in
 * the injected provider, and subclasses such as HangfireBuildDelaySetting override TypedValue to
 * convert it.
 */
using Dorlavex.Master.Settings;

namespace Dorlavex.Cloud.Settings.Read
{
	public abstract class DorlavexCloudSetting<SettingValueType> : AbstractDorlavexSetting<SettingValueType>
	{
		protected DorlavexCloudSetting(ICloudGlobalSettingValueProvider settingRepository, string name)
		{
			SettingRepository = settingRepository;
			Name = name;
		}
		public string Name { get; }
		private ICloudGlobalSettingValueProvider SettingRepository { get; }

		protected override string GenerateValue() => SettingRepository.GetSettingValueOrDefault(Name);
	}
}
