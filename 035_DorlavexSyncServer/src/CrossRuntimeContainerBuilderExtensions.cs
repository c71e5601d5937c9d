using Autofac;
using Dorlavex.Sync.CrossRuntime.ColumnContract.Mapping;
using Dorlavex.Sync.CrossRuntime.Normalizers;

namespace Dorlavex.Sync.Server
{
    /// <summary>
    /// Dependency injection builder extensions (Autofac) for the services of Dorlavex.Sync.CrossRuntime
    /// that the server side resolves.
    /// </summary>
    public static class CrossRuntimeContainerBuilderExtensions
    {
        /// <summary>
        /// Registers the column reader of synced data and the value normalizers. On the server text
        /// is truncated to the width of its type (see <see cref="DataNormalizerFactory"/>).
        /// </summary>
        public static void RegisterSyncCrossRuntimeFunctions(this ContainerBuilder builder)
        {
            builder.RegisterType<SyncDataTypedColumnsProvider>().As<ISyncDataTypedColumnsProvider>().SingleInstance();
            builder.Register(_ => new DataNormalizerFactory(true)).As<IDataNormalizerFactory>().SingleInstance();
        }
    }
}
