// Stand-in for OpenFeature's IFeatureClient/FeatureClient: evaluates a flag through the API's provider with the
// global, client and call contexts merged; a provider error gives the default value.
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using OpenFeature.Model;

namespace OpenFeature
{
    public interface IFeatureClient
    {
        Task<bool> GetBooleanValue(string flagKey, bool defaultValue, EvaluationContext context = null);
    }

    public sealed class FeatureClient : IFeatureClient
    {
        private readonly ILogger _logger;
        private readonly EvaluationContext _context;

        public FeatureClient(string name, string version, ILogger logger = null, EvaluationContext context = null)
        {
            Name = name;
            Version = version;
            _logger = logger;
            _context = context ?? EvaluationContext.Empty;
        }

        public string Name { get; }

        public string Version { get; }

        public async Task<bool> GetBooleanValue(string flagKey, bool defaultValue, EvaluationContext context = null)
        {
            var merged = Api.Instance.GetContext().Merge(_context).Merge(context ?? EvaluationContext.Empty);
            try
            {
                // This stub runs no hooks; OpenFeature's client runs before, after, error and
                // finally hooks around the evaluation.
                var details = await Api.Instance.GetProvider().ResolveBooleanValue(flagKey, defaultValue, merged);
                return details.Value;
            }
            catch (Exception exception)
            {
                _logger?.LogError(exception, "Error while evaluating flag {FlagKey}", flagKey);
                return defaultValue;
            }
        }
    }
}
