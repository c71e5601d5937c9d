/*
 * Reads the global setting named SyncFilesLocation through the shared cloud setting base class.
 */
namespace Dorlavex.Cloud.Settings.Read
{
	public class CloudSyncFilesLocationSetting : DorlavexCloudSetting, ICloudSyncFilesLocationSetting
	{
		public CloudSyncFilesLocationSetting(ICloudGlobalSettingValueProvider settingRepository) : base(settingRepository, "SyncFilesLocation") { }
	}
}
