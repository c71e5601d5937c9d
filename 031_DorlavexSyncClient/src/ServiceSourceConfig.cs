/*
 * Immutable holder for a source name with the service URL and credentials used to reach it.
 */
namespace Dorlavex.Sync.Client
{
    public class ServiceSourceConfig
    {
        public ServiceSourceConfig(string sourceName, string servicePassword, string serviceUrl, string serviceUsername)
        {
            SourceName = sourceName;
            ServicePassword = servicePassword;
            ServiceUrl = serviceUrl;
            ServiceUsername = serviceUsername;
        }

        public string SourceName { get; }

        public string ServicePassword { get; }

        public string ServiceUrl { get; }

        public string ServiceUsername { get; }
    }
}
