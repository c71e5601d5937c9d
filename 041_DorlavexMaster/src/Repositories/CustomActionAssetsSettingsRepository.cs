using System.Configuration;

namespace Dorlavex.Master.Repositories
{
    /// <summary>
    /// Both values come from appSettings and are null when a key is missing.
    /// </summary>
    public class CustomActionAssetsSettingsRepository : ICustomActionAssetsSettingsRepository
    {
        // Specified in the main server Web.config, like the Dorlavex Connect bucket: not changeable by the user.
        public string BucketRegion => ConfigurationManager.AppSettings["CustomActionAssetsBucketRegion"];

        public string BucketName => ConfigurationManager.AppSettings["CustomActionAssetsBucketName"];
    }
}
