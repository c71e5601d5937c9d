/*
 * Base for untyped cloud settings: its value is produced by passing the setting's Name to
 * GetSettingValueOrDefault on the injected global setting provider.
 */
using Dorlavex.Master.Settings;

namespace Dorlavex.Cloud.Settings.Read
{
	public abstract class DorlavexCloudSetting : AbstractDorlavexSetting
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
