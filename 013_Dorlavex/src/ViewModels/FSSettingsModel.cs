/*
 * Groups feature flags, version, licence name, user style settings and the federated API URL for
 * the FS app.
 */
using Dorlavex.Master;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Settings.TypedValues;

namespace Dorlavex.ViewModels
{
	public class FSSettingsModel
	{
		public IFeatureFlagRepository FeatureFlags { get; set; }
		public string Version { get; set; }
		public string LicenceName { get; set; }

		public FSUserStyleSettings UserSettings { get; set; }
		public string FederatedApiUrl { get; set; }
	}
}
