/*
 * Runs the view refresh step twice for one source whose stored hash differs from the hash the
 * provider reports, and expects SQL to run on the connection on both passes, so the second pass
 * refreshes again.
 */
using System.Linq;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Source;
using Dorlavex.Sync.Processing.Source.Steps;
using Dorlavex.Tests.SyncServer;
using Shared.Sql.Connection;
using Xunit;

namespace Dorlavex.Tests.SyncProcessing
{
    public class RefreshViewsForAllSourcesStepTests
    {
        [Fact]
        public void After_a_refresh_for_a_new_hash_the_pass_after_the_post_sync_scripts_refreshes_again()
        {
            var source = new EFSource { ID = 5, Name = "Sales", SourceHash = "old" };
            var connection = AutoFake.Of<IWrappedSqlConnection>();
            var step = new RefreshViewsForAllSourcesStep(
                AutoFake.Of<IIsolatedReadCommittedSyncSqlConnectionFactory>().On("CreateSqlConnection", _ => connection.Object).As<IIsolatedReadCommittedSyncSqlConnectionFactory>(),
                AutoFake.Of<ISourceHashProvider>().On("GetSourceHash", _ => "new").As<ISourceHashProvider>(),
                source,
                new InMemoryDbSet<EFItem>(new EFItem { ID = 1, Name = "Totals", Type = "View", Source = source }));

            step.Execute();
            step.Execute();

            // Both passes share the one faked connection, so two calls means one per Execute.
            Assert.Equal(2, connection.Calls.Count(c => c.Member == "ExecuteSqlCommand"));
        }
    }
}
