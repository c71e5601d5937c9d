// Stand-in for Statsig's server options, environment and environment tier.
using System.Collections.Generic;

namespace Statsig
{
    public enum EnvironmentTier
    {
        Production,
        Staging,
        Development
    }

    public class StatsigEnvironment
    {
        public StatsigEnvironment(EnvironmentTier? tier = null, IReadOnlyDictionary<string, string> additionalParams = null, string tierName = null)
        {
            Tier = tier;
            AdditionalParams = additionalParams ?? new Dictionary<string, string>();
            TierName = tierName ?? tier?.ToString().ToLowerInvariant();
        }

        public EnvironmentTier? Tier { get; }

        public string TierName { get; }

        public IReadOnlyDictionary<string, string> AdditionalParams { get; }
    }

    public class StatsigServerOptions
    {
        public StatsigServerOptions(string apiUrlBase = null, StatsigEnvironment environment = null)
        {
            ApiUrlBase = apiUrlBase;
            StatsigEnvironment = environment ?? new StatsigEnvironment();
        }

        public string ApiUrlBase { get; }

        public StatsigEnvironment StatsigEnvironment { get; }

        public int LoggingBufferMaxSize { get; set; } = 1000;
    }
}
