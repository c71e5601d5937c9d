using Dorlavex.Master.Abstractions.Settings;

namespace Dorlavex.Cloud.Settings.Read
{
	/// <summary>
	/// The folder under which each organisation's sync files are kept, by subdomain.
	/// </summary>
	public interface ICloudSyncFilesLocationSetting : IDorlavexSetting
	{
	}
}
