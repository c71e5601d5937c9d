/*
 * Builds OpenFeature clients whose evaluation context targets the current username and carries the
 * subdomain; OpenFeature combines this context with the global one the container sets on the Api
 * singleton.
 */
namespace Dorlavex;

using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;
using OpenFeature;
using Shared.App.Session;

public class FeatureFlagClientFactory(Api openFeature, IUsernameProvider userNameProvider, ISubdomainProvider subDomainProvider)
{
    internal Api OpenFeature { get; } = openFeature;
    internal IUsernameProvider UserNameProvider { get; } = userNameProvider;
    internal ISubdomainProvider SubDomainProvider { get; } = subDomainProvider;
    internal ILogger Logger { get; } = new NLogLoggerFactory().CreateLogger<FeatureFlagClientFactory>();

    public IFeatureClient GetFeatureClient()
    {
        var context = global::OpenFeature.Model.EvaluationContext.Builder()
            .SetTargetingKey(UserNameProvider.Username)
            .Set("subdomain", SubDomainProvider.Subdomain)
            .Build();

        // Null name and version leave the client unnamed, and each call builds a new context and
        // client.
        return OpenFeature.GetClient(
            null,
            null,
            Logger,
            context
        );
    }
}
