/*
 * Checks that DataSourceSyncer counts two iterations whose Table parameters differ only in case as
 * one source iteration. Other collaborators are AutoFake fakes or no-op versions. The service
 * config's name template uses the {{Table}} parameter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorlavex.Sync.Client;
using Dorlavex.Sync.Client.ParametersProvider;
using Xunit;

namespace Dorlavex.Tests.SyncClient
{
    public class DataSourceSyncerTests
    {
        /// <summary>
        /// Each iteration is enabled and sets Table to the given name.
        /// </summary>
        private static Iteration Iteration(string table) => new Iteration
        {
            Name = table,
            IsEnabled = true,
            Parameters = new List<Parameter> { new Parameter { Name = "Table", Value = table } }
        };

        [Fact]
        public async Task Iterations_naming_one_table_in_different_case_share_one_source_syncer()
        {
            var dataSource = new DataSource { Iterations = new List<Iteration> { Iteration("Sales"), Iteration("sales") } };
            var syncer = new DataSourceSyncer(dataSource, new WarningsLogger(), new NoOpParametersProvider(), TaskScheduler.Default,
                AutoFake.Of<ISyncClientInfo>().As<ISyncClientInfo>(), new ServiceSourceConfig("{{Table}}", "secret", "http://127.0.0.1/", "sync"),
                AutoFake.Of<ISourceSyncerFactory>().As<ISourceSyncerFactory>());

            await syncer.StartAsync();

            // Sales and sales give one, not two.
            Assert.Equal(1, syncer.DataSourceIterationsCount);
        }
    }
}
