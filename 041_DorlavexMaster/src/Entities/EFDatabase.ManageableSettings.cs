using System.Collections.Generic;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Helpers.Settings;

namespace Dorlavex.Master.Entities
{
	/// <summary>
	/// A database's own settings, read and written through SettingsManager; and whether it waits
	/// for a server sync after its build.
	/// </summary>
	public partial class EFDatabase : IManageableSettings<EFSetting>
	{
		/// <summary>
		/// True while the database has been built and waits for the server sync (status SyncPending).
		/// </summary>
		public bool IsSyncPending => Status == DatabaseStatuses.SyncPending;

		public EFSetting CreateSetting(string name, string value) => new EFSetting { Name = name, Value = value };

		public ICollection<EFSetting> GetSettings() => Settings;
	}
}
