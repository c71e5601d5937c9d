using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.Entities;
using Shared.Extensions;
using Shared.Sql.Connection;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Sync.Processing.Source.Steps
{
    /// <summary>
    /// Refreshes the metadata of every view item after a sync. It is skipped when the source hash
    /// is unchanged since the last refresh, unless this instance has already refreshed.
    /// </summary>
    internal class RefreshViewsForAllSourcesStep : Step
    {
        public RefreshViewsForAllSourcesStep(IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory,
            ISourceHashProvider sourceHashProvider, EFSource source, IDbSet<EFItem> allItems,
            NLog.ILogger logger = null)
        {
            SyncSqlConnectionFactory = syncSqlConnectionFactory;
            SourceHashProvider = sourceHashProvider;
            Source = source;
            AllItems = allItems;
            Logger = logger ?? NLog.LogManager.GetCurrentClassLogger();
        }

        public override string Identifier { get; } = nameof(RefreshViewsForAllSourcesStep);
        private IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory { get; }
        private ISourceHashProvider SourceHashProvider { get; }
        private EFSource Source { get; }
        private IDbSet<EFItem> AllItems { get; }
        private NLog.ILogger Logger { get; }
        private bool HasRefreshed { get; set; }

        protected override void StepImplementation()
        {
            var currentSourceHash = SourceHashProvider.GetSourceHash(Source);

            // An unchanged hash means the views were already refreshed for this state of the
            // source. A second run of this step in the same pipeline refreshes again if the first
            // run did, as the post-sync scripts between them may have changed what the views use.
            if (Source.SourceHash == currentSourceHash && !HasRefreshed)
                return;

            // The new hash is stored on the tracked entity before the refreshes run. Failures
            // below still leave it recorded, so a later run with the same hash will not retry
            // them.
            Source.SourceHash = currentSourceHash;
            HasRefreshed = true;

            using (var sqlConnection = SyncSqlConnectionFactory.CreateSqlConnection())
            {
                // The whole item set is loaded into memory before filtering, so IsView is
                // evaluated on entities rather than translated to SQL.
                foreach (var dataPoolItem in AllItems.ToList().Where(i => i.IsView))
                {
                    string schema = null;
                    string viewName = null;

                    try
                    {
                        schema = "sync".QuoteIdentifier();
                        // The name is bracket-quoted and then has its single quotes doubled,
                        // because it is embedded inside an N'...' string literal.
                        viewName = dataPoolItem.ObjectName.QuoteIdentifier().DoubleSingleQuotes();

                        const string procedureToCall = "sp_refreshview";
                        sqlConnection.ExecuteSqlCommand($"exec {procedureToCall} N'{schema}.{viewName}'", System.Array.Empty<DbParameter>());
                    }
                    catch (System.Exception e)
                    {
                        Logger.Error(e, "Ran into an error when attempting to refresh view {Schema}.{ViewName}",
                            schema, viewName);
                    }
                }
            }
        }
    }
}
