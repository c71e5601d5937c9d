// Stand-in for OpenFeature.Contrib.Providers.Statsig.StatsigProvider: resolves every flag to the default value given.
using System.Threading.Tasks;
using OpenFeature.Constant;
using OpenFeature.Model;
using Statsig;

namespace OpenFeature.Contrib.Providers.Statsig
{
    public sealed class StatsigProvider : FeatureProvider
    {
        public StatsigProvider(string sdkKey = null, StatsigServerOptions statsigServerOptions = null)
        {
            SdkKey = sdkKey;
            Options = statsigServerOptions ?? new StatsigServerOptions();
        }

        public string SdkKey { get; }

        public StatsigServerOptions Options { get; }

        public override Metadata GetMetadata() => new Metadata("Statsig provider");

        /// <summary>
        /// Returns defaultValue with reason DEFAULT whatever the flag key and context; the real
        /// provider checks the flag as a Statsig gate for the context's user.
        /// </summary>
        public override Task<ResolutionDetails<bool>> ResolveBooleanValue(string flagKey, bool defaultValue, EvaluationContext context = null)
        {
            return Task.FromResult(new ResolutionDetails<bool>(flagKey, defaultValue, reason: Reason.Default));
        }
    }
}
