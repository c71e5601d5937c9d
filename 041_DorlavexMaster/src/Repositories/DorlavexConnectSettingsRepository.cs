using System.Configuration;
using NLog;
using Dorlavex.Master.Repositories;
using Shared.App.Session;

namespace Dorlavex.Master.Repositories
{
    /// <summary>
    /// Both values come from appSettings and are null when a key is missing.
    /// </summary>
    internal class DorlavexConnectSettingsRepository : IDorlavexConnectSettingsRepository
    {
        //Using direct ConfigurationManager here because these should be specified in the main server Web.config and shouldn't be changeable by the user.
        public string S3BucketRegion => ConfigurationManager.AppSettings["DorlavexConnectBucketRegion"];

        public string S3BucketName => ConfigurationManager.AppSettings["DorlavexConnectBucketName"];
    }
}
