/*
 * Reads and deletes the run logs written for sync scripts. Every method requires superuser rights.
 * Reads go through the shared paged Query helper, optionally filtered to one script. Deleting a
 * script's logs first loads the script through the script context, so that context's solution lock
 * check can block the delete, and then removes the rows with one SQL statement on the cached
 * connection.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Sync.Entities;
using Dorlavex.Master.Models;
using Shared.Helpers;
using Dorlavex.SharedModels;
using Shared.Sql.Connection;
using SyncScriptLog = Dorlavex.Master.Models.SyncScriptLog;

namespace Dorlavex.Master.Contexts
{
    public class SyncScriptLogContext : EntityContext<SyncScriptLog, Dorlavex.Sync.Entities.SyncScriptLog>, ISyncScriptLogContext
    {
        public SyncScriptLogContext(
            ISyncEntities syncEntities,
            ISyncSqlConnectionCache syncSqlConnectionCache,
            IAuthorisationRequestor authorisationRequestor,
            ISyncScriptContext syncScriptContext)
            : base(syncEntities)
        {
            SyncEntities = syncEntities;
            SyncSqlConnectionCache = syncSqlConnectionCache;
            AuthorisationRequestor = authorisationRequestor;
            SyncScriptContext = syncScriptContext;
        }

        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private ISyncEntities SyncEntities { get; }
        private ISyncSqlConnectionCache SyncSqlConnectionCache { get; }
        private ISyncScriptContext SyncScriptContext { get; }

        public void DeleteAllForSyncScript(int syncScriptID)
        {
            AuthorisationRequestor.AuthoriseSuperuser();

            // The script is loaded so that its SourceID is available for the solution check that
            // follows.
            var syncScript = SyncScriptContext.GetEntityByID(syncScriptID);

            // Deleting is not allowed from a solution's source
            SyncScriptContext.ValidateIsNotFromSolutionSource(syncScript.SourceID);

            // The ID is an int, so only digits are interpolated into the statement. All of the
            // script's log rows are removed in one statement, outside the entity set.
            var sql = $"DELETE FROM [sync].[SyncScriptLog] where [SyncScriptID] = {syncScriptID};";
            SyncSqlConnectionCache.WrappedSqlConnection.ExecuteScript(sql);
        }

        public PageResponse<SyncScriptLog> GetAllForScript(PageRequest request, int syncScriptID)
        {
            AuthorisationRequestor.AuthoriseSuperuser();
            // Only logs belonging to the given script are passed to the paging helper, so count
            // reflects that script alone.
            var preQuery = SyncEntities.SyncScriptLogs.Where(ss => ss.SyncScriptID == syncScriptID);
            var count = 0;
            var query = Query(out count, preQuery, request);
            return new PageResponse<SyncScriptLog>(CreateModelsFromEntities(query), count);
        }

        public SyncScriptLog GetByID(int id)
        {
            AuthorisationRequestor.AuthoriseSuperuser();
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public IEnumerable<SyncScriptLog> GetAll()
        {
            // Uses a default PageRequest, so the returned logs are whatever that request's default
            // paging covers.
            var request = new PageRequest();
            return GetAll(request).Results;
        }

        public PageResponse<SyncScriptLog> GetAll(PageRequest request)
        {
            AuthorisationRequestor.AuthoriseSuperuser();
            var count = 0;
            var query = Query(out count, null, request);
            return new PageResponse<SyncScriptLog>(CreateModelsFromEntities(query), count);
        }
    }
}
