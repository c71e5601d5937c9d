/*
 * Registers feature flagging with Autofac: a singleton OpenFeature Api that is configured when
 * first resolved, a per-scope FeatureFlagClientFactory, and a per-scope IFeatureClient built by
 * that factory. The singleton's factory sets a global evaluation context from app settings and
 * host details, then attaches a Statsig provider only when an SDK key is found. Resolving an
 * IFeatureClient resolves the factory, whose constructor needs the Api, so the first client
 * requested in the process triggers provider setup.
 */
namespace Dorlavex;

using System;
using System.Configuration;
using System.Threading.Tasks;
using System.Web.Hosting;
using Amazon.Util;
using global::Autofac;
using NLog;
using OpenFeature;
using OpenFeature.Constant;
using OpenFeature.Contrib.Providers.Statsig;
using OpenFeature.Model;
using Statsig;

public static class FeatureFlagContainer
{
    static ILogger Logger { get; } = LogManager.GetCurrentClassLogger();

    internal static void RegisterOpenFeature(this ContainerBuilder builder)
    {
        builder.Register(context =>
            {
                Logger.Info("Setting up feature flag provider");
                var contextBuilder = EvaluationContext.Builder();
                var dorlavexEnvironment = ConfigurationManager.AppSettings["Environment"];
                var branding = ConfigurationManager.AppSettings["ApplicationBranding"];

                contextBuilder.Set("dorlavexEnvironment", dorlavexEnvironment)
                    .Set("branding", branding)
                    .Set("siteName", HostingEnvironment.SiteName)
                    .Set("hostName", Environment.MachineName);
                
                // Any non-empty environment other than Local counts as cloud; a missing setting or
                // Local skips the EC2 metadata lookups.
                var onCloud = !string.IsNullOrEmpty(dorlavexEnvironment) && dorlavexEnvironment != "Local";
                if (onCloud)
                {
                    contextBuilder.Set("availabilityZone", EC2InstanceMetadata.AvailabilityZone)
                        .Set("region", EC2InstanceMetadata.Region?.SystemName);
                }
                
                Api.Instance.SetContext(contextBuilder.Build());
                
                // The environment variable wins over the app setting; with neither, the Api is
                // returned with its context set but no provider attached here.
                var sdkKey = Environment.GetEnvironmentVariable("STATSIG-SDK-KEY") ?? ConfigurationManager.AppSettings["StatsigSdkKey"];
                if (string.IsNullOrEmpty(sdkKey))
                {
                    return Api.Instance;
                }
                
                // Known names map to Statsig tiers, with Preview going to Staging; any other value
                // is passed as the third constructor argument with no tier.
                var statsigEnvironment = dorlavexEnvironment switch
                {
                    "Production" => new StatsigEnvironment(EnvironmentTier.Production),
                    "Preview" => new StatsigEnvironment(EnvironmentTier.Staging),
                    "Development" => new StatsigEnvironment(EnvironmentTier.Development),
                    _ => new StatsigEnvironment(null, null, dorlavexEnvironment)
                };

                var options = new StatsigServerOptions(null, statsigEnvironment)
                {
                    LoggingBufferMaxSize = 1
                };

                var provider = new StatsigProvider(sdkKey, options);
                // Task.Run moves the async provider setup off the request's synchronization
                // context before blocking on it, so the wait cannot deadlock; the singleton is
                // returned only after SetProviderAsync completes.
                Task.Run(async () => { await Api.Instance.SetProviderAsync(provider); })
                    .GetAwaiter().GetResult();

                return Api.Instance;
            })
            .SingleInstance();

        builder.RegisterType<FeatureFlagClientFactory>().AsSelf().InstancePerLifetimeScope();

        builder.Register<IFeatureClient>(ctx =>
        {
            return ctx.Resolve<FeatureFlagClientFactory>().GetFeatureClient();
        }).AsSelf().InstancePerLifetimeScope();
    }
}
