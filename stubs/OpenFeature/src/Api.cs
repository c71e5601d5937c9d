// Stand-in for OpenFeature.Api: the global feature-flag API holding the provider and the global evaluation context.
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using OpenFeature.Model;

namespace OpenFeature
{
    public sealed class Api
    {
        private FeatureProvider _provider = new NoOpProvider();
        private EvaluationContext _context = EvaluationContext.Empty;

        private Api()
        {
        }

        public static Api Instance { get; } = new Api();

        public FeatureProvider GetProvider() => _provider;

        public EvaluationContext GetContext() => _context;

        public void SetContext(EvaluationContext context)
        {
            _context = context ?? EvaluationContext.Empty;
        }

        public Task SetProviderAsync(FeatureProvider featureProvider)
        {
            _provider = featureProvider ?? new NoOpProvider();
            return _provider.Initialize(_context);
        }

        public FeatureClient GetClient(string name = null, string version = null, ILogger logger = null, EvaluationContext context = null)
        {
            return new FeatureClient(name, version, logger, context);
        }
    }
}
