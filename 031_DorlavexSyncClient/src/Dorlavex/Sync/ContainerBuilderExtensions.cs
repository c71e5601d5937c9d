/*
 * Registers the invalid-values log writer provider with Autofac under its interface, one per
 * lifetime scope, each given the single logger wrapper created at registration.
 */
using Autofac;
using Shared.Logging.Logger;

namespace Dorlavex.Sync
{
    public static class ContainerBuilderExtensions
    {
        public static void RegisterInternalDorlavexSyncDependenciesForApi(this ContainerBuilder builder)
        {
            builder
                .RegisterType<InvalidValuesLogFileStreamWriterProvider>()
                .As<IInvalidValuesLogFileStreamWriterProvider>()
                .WithParameter("logger", new NLogCurrentClassLoggerWrapper())
                .InstancePerLifetimeScope();
        }
    }
}
