// Stand-in for OpenFeature's FeatureProvider base class and the no-op provider used until one is set.
using System.Threading.Tasks;
using OpenFeature.Constant;
using OpenFeature.Model;

namespace OpenFeature
{
    public abstract class FeatureProvider
    {
        public abstract Metadata GetMetadata();

        public abstract Task<ResolutionDetails<bool>> ResolveBooleanValue(string flagKey, bool defaultValue, EvaluationContext context = null);

        public virtual Task Initialize(EvaluationContext context)
        {
            return Task.FromResult<object>(null);
        }
    }

    internal sealed class NoOpProvider : FeatureProvider
    {
        public override Metadata GetMetadata() => new Metadata("No-op Provider");

        public override Task<ResolutionDetails<bool>> ResolveBooleanValue(string flagKey, bool defaultValue, EvaluationContext context = null)
        {
            return Task.FromResult(new ResolutionDetails<bool>(flagKey, defaultValue, reason: Reason.Default));
        }
    }
}
