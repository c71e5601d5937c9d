/*
 * Builds database view models from the master database record plus cached metadata, and gathers
 * build log rows for a database. The populate method copies master fields first and then reads
 * metadata from the cache by database name. Only when the metadata says the database is available
 * does it add the year range, size, transaction count and type. An empty status falls back to
 * Available or Unavailable. RetrieveBuildInfo opens a master SQL connection and reads build logs
 * through a cube proxy, choosing the build name or the regular name depending on status.
 */
using System;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Contexts.Database.Cube;
using Dorlavex.Master.Models;
using Dorlavex.Models.Master;
using Dorlavex.Models.Master.Providers;
using Dorlavex.Models.WebApi;
using Shared.Sql.Connection;

namespace Dorlavex.Models.Mappers
{
    public class DatabaseMapperHelper : IDatabaseMapperHelper
    {
        private readonly IMasterDbConnectionProvider _masterDbConnectionProvider;
        private readonly IFailSafeCubeProxyFactory _failSafeCubeProxyFactory;

        public DatabaseMapperHelper(IMasterDbConnectionProvider masterDbConnectionProvider, IFailSafeCubeProxyFactory failSafeCubeProxyFactory)
        {
            _masterDbConnectionProvider = masterDbConnectionProvider;
            _failSafeCubeProxyFactory = failSafeCubeProxyFactory;
        }

        public void PopulateViewModelFromMasterDatabaseAndMetadata(DatabaseViewModel databaseViewModel, Dorlavex.Models.Master.Database masterDatabase, Dorlavex.Cache.ICache cache, bool isDesigned, bool populateMetadata)
        {
            databaseViewModel.ID = masterDatabase.ID;
            databaseViewModel.GlobalID = masterDatabase.GlobalID;
            databaseViewModel.DisplayName = masterDatabase.DisplayName;
            // True when any setting is named "DefaultSplit"; the setting's value is not examined.
            databaseViewModel.HasDefaultRestriction = masterDatabase.Settings.Any(d => d.Name == "DefaultSplit");
            databaseViewModel.IsDesigned = isDesigned;
            databaseViewModel.Name = masterDatabase.Name;
            databaseViewModel.NumUsers = masterDatabase.UserDatabases.Count;
            databaseViewModel.Owners = masterDatabase.Owners.Select(Dorlavex.Models.WebApi.OwnerConverters.FromMasterUser);
            databaseViewModel.BuildSchedule = BuildSchedule.FromJson(masterDatabase.BuildScheduleJSON);
            databaseViewModel.Status = masterDatabase.Status;
            databaseViewModel.IsSuspended = masterDatabase.IsSuspended;
            databaseViewModel.NextRun = masterDatabase.NextRun;
            databaseViewModel.SolutionName = masterDatabase.Solution?.Name;
            databaseViewModel.Type = masterDatabase.Type;
            // Metadata is fetched even when populateMetadata is false, because availability, last
            // build and version below depend on it; the flag only decides whether the whole object
            // is attached.
            var metadata = cache.DatabaseMetadataCache.GetOrGenerateValue(databaseViewModel.Name);
            if (populateMetadata)
            {
                databaseViewModel.Metadata = metadata;
            }

            databaseViewModel.IsAvailable = metadata.IsAvailable;
            databaseViewModel.LastBuilt = metadata.LastBuilt;
            databaseViewModel.Version = metadata.Version;
            // The master LastVerified wins; metadata's LastBuiltOffset is used only when it is
            // null.
            databaseViewModel.LastVerified = masterDatabase.LastVerified ?? metadata.LastBuiltOffset;

            if (metadata.IsAvailable)
            {
                databaseViewModel.MinYear = metadata.MinDate;
                databaseViewModel.MaxYear = metadata.MaxDate;
                // Size comes from a second cache keyed by the same database name.
                databaseViewModel.Size = cache.DatabaseSizeCache.GetOrGenerateValue(databaseViewModel.Name);
                // Sums the transaction counts of all streams, so an empty stream list gives 0.
                databaseViewModel.TransactionCount = metadata.Streams.Select(s => s.TransactionCount).Sum();
                databaseViewModel.DatabaseType = metadata.DatabaseType;
            }
            // A status already copied from the master record is kept; only a null, empty or
            // whitespace status is replaced.
            if (String.IsNullOrWhiteSpace(databaseViewModel.Status))
            {
                if (metadata.IsAvailable)
                {
                    databaseViewModel.Status = "Available";
                }
                else
                {
                    databaseViewModel.Status = "Unavailable";
                }
            }
        }

        public BuildInfoViewModel  RetrieveBuildInfo(Dorlavex.Models.Master.Database database)
        {
            var buildInfo = new BuildInfoViewModel();
            // The connection is disposed when the using block ends, after the log read.
            using (IWrappedSqlConnection sqlConnection = _masterDbConnectionProvider.NewWrappedDbConnection())
            {
                //If the database is rebuilding use build log.
                if (database.IsBuilding() || database.Status == "Failed")
                {
                    // A building or failed database reads its logs under DatabaseBuildName, not
                    // under Name.
                    buildInfo.LogRows = _failSafeCubeProxyFactory.CreateFromMasterSqlConnection(database.DatabaseBuildName, 
                        sqlConnection).GetBuildLogs();
                }
                else
                if (database.Status == "Available" || database.Status == "SyncPending")
                {
                    buildInfo.LogRows = _failSafeCubeProxyFactory.CreateFromMasterSqlConnection(database.Name,
                        sqlConnection).GetBuildLogs();
                }
            }
            // Newest rows come first: rows with IDs 3, 7 and 5 end up ordered 7, 5, 3.
            buildInfo.LogRows = buildInfo.LogRows.OrderByDescending(p => p.ID).ToList();
            // A null cancellation flag is reported as false.
            buildInfo.IsCancellationRequested = database.BuildJobCancellationRequested ?? false;

            return buildInfo;
        }
    }
}
