/*
 * Registers the data load service under its IDataLoadService interface and the session factory as
 * itself, each shared within one Autofac lifetime scope.
 */
using Autofac;

namespace Dorlavex.Sync.DataLoad
{
    public static class ContainerBuilderExtensions
    {
        public static void RegisterSyncDataLoadFunctions(this ContainerBuilder builder)
        {
            builder.RegisterType<DataLoadService>()
                .As<IDataLoadService>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DataLoadSessionFactory>()
                .AsSelf()
                .InstancePerLifetimeScope();
        }
    }
}
