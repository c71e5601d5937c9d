using System.Linq;
using NLog;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Abstractions.DTO;
using Dorlavex.Master.Entities;
using Dorlavex.SharedModels;
using Shared.ContextHelpers;
using Shared.EF.Context;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Data access for sync-run records. Only the read methods that list or fetch runs check the
    /// "Administration_Logs" right; Create, the distinct-value lists and the log file key update do
    /// not check it.
    /// </summary>
    internal class LogSyncContext : EntityContext<LogSync, EFLogSync>, ILogSyncContext, ILogSyncAPI
    {
        public LogSyncContext(IMasterEntities masterEntities, IUserIdentifierProvider userIdentifierProvider, IAuthorisationRequestor authorisationRequestor)
            : base(masterEntities)
        {
            MasterEntities = masterEntities;
            UserIdentifierProvider = userIdentifierProvider;
            AuthorisationRequestor = authorisationRequestor;
        }

        private IMasterEntities MasterEntities { get; }

        private IUserIdentifierProvider UserIdentifierProvider { get; }
        
        private IAuthorisationRequestor AuthorisationRequestor { get; }

        private void AuthoriseUser()
        {
            if (!AuthorisationRequestor.IsAuthorised("Administration_Logs"))
            {
                throw new NotAuthorisedException();
            }
        }
        
        public void Create(LogSync model)
        {
            Validate(model);

            var entity = new EFLogSync();

            MapModelToEntity(model, entity);

            // Some legacy Sync API calls will use the old auth token to post a sync log. 
            // This API token creation has moved to Admin V2, but this still hasn't been removed from the client app.
            // To avoid having the API token attached to the sync log username, a new username can be provided to take precedence.
            if (!string.IsNullOrEmpty(model.Username))
            {
                // An explicit username takes precedence over UserID. With neither set, Username is
                // left as MapModelToEntity set it.
                entity.Username = model.Username;
            }
            else if (model.UserID != null)
            {
                var user = MasterEntities.EFUsers.Find(model.UserID.Value);
                // The stored name comes from the user record when the ID is found. When the ID
                // matches no user, the name of the current caller is used instead.
                entity.Username = user != null ? user.Username?.Trim() : UserIdentifierProvider.UserIdentifier.Username;
            }

            MasterEntities.EFLogSyncs.Add(entity);

            // The ID is only assigned by the database on save, so it is copied back to the model
            // afterwards.
            MasterEntities.SaveChanges();

            model.ID = entity.ID;
        }
        
        public Shared.Helpers.PageResponse<LogSync> GetAll(Shared.Helpers.PageRequest pageRequest, string search = null, string username = null, string sourceName = null)
        {
            AuthoriseUser();

            // Newest runs come first. Every filter below keeps this ordering.
            IQueryable<EFLogSync> entities = EntityDBSet.OrderByDescending(l => l.Moment);
            
            if(!string.IsNullOrWhiteSpace(search))
            {
                // A numeric search also matches the run ID exactly, alongside the text match. For
                // example, "42" finds run 42 and any error or source name containing "42".
                if (int.TryParse(search, out var searchInt))
                {
                    // The search is lowered so the match ignores case. The ToLower calls inside
                    // the query run in the database as part of the translated query.
                    search = search.Trim().ToLower();
                    entities = entities.Where(e => e.ID == searchInt || e.Error.ToLower().Contains(search) || e.SourceName.ToLower().Contains(search));
                }
                else
                {
                    search = search.Trim().ToLower();
                    entities = entities.Where(e => e.Error.ToLower().Contains(search) || e.SourceName.ToLower().Contains(search));
                }
            }

            if (!string.IsNullOrWhiteSpace(username))
            {
                username = username.Trim().ToLower();
                // Stored names are trimmed and lowered before comparing, so " Bob " in the
                // database matches "bob".
                entities = entities.Where(e => e.Username.Trim().ToLower().Equals(username));
            }
            
            if (!string.IsNullOrWhiteSpace(sourceName))
            {
                sourceName = sourceName.Trim().ToLower();
                entities = entities.Where(e => e.SourceName.Trim().ToLower().Equals(sourceName));
            }

            // The total count is taken from the filtered query before paging, so it reflects every
            // match and not only the current page.
            var (filteredEntities, totalCount) = EntityQueryFactory.GetEntityPageQueryWithTotalCount(entities, pageRequest);

            return new Shared.Helpers.PageResponse<LogSync>(CreateModelsFromEntities(filteredEntities), totalCount);
        }
        
        public LogSync GetByID(int id)
        {
            AuthoriseUser();

            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public System.Collections.Generic.IEnumerable<string> UniqueUsernames()
        {
            // Null usernames are kept and returned as one distinct entry.
            return EntityDBSet.Select(l => l.Username).Distinct();
        }

        public System.Collections.Generic.IEnumerable<string> SortedUniqueSyncSourceNames()
        {
            // The query is still deferred at this point. It runs each time the result is
            // enumerated.
            return EntityDBSet.OrderBy(l => l.SourceName).Select(l => l.SourceName).Distinct();
        }

        #region Internal

        /// <summary>
        /// For every sync, an entry in the EFLogSyncs table is created. So in almost all cases, there will be a LogSync that the LogFile can be linked to.
        /// The LogSync (and it's related tables such as synctypes etc.) are deprecated, but but the link is still stored for informational purposes.
        /// All LogSync objects belonging to this source name (this is constructed from the account name + databases) are searched against.
        /// 
        /// It is not guaranteed that there will be a LogSync entry in this table. For example, if an error is encountered before the sync has started (before the LogSync entry is created),
        /// the Log File creation will fail, as it cannot be linked up.
        /// </summary>
        /// <param name="sourceName"></param>
        /// <param name="key"></param>
        internal void UpdateSyncLogFileKey(string sourceName, string key)
        {
            // Only deal with the latest LogSync object for this source
            var logSync = EntityDBSet.Where(l => l.SourceName == sourceName).OrderByDescending(l => l.ID).FirstOrDefault();
            
            // When the source has no run at all, the key is dropped with a warning and no
            // exception is thrown.
            if (logSync == null)
            {
                Logger.Warn("No EF Log Sync found for source: {sourceName}. The client logs will not be linked to a Log Sync entry", sourceName);
                return;
            }
            // A key that is already set is never overwritten. A second log file for the same
            // latest run is discarded.
            if(logSync.SyncLogFileKey != null)
            {
                Logger.Warn("Log Sync Entry contains a Sync Log File Key already for Source Name: {sourceName}. This Key will not be stored: {key}", sourceName, key);
                return;
            }

            logSync.SyncLogFileKey = key;
            Entities.SaveChanges();
        }

        static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        #endregion

        #region Validation...

        static void Validate(LogSync model)
        {
            // Validation attributes in model
            var messages = ValidateModel(model);

            // Throw message if anything is invalid
            if (messages.Any())
            {
                // The report carries the model ID, which is still 0 when the model is new.
                throw new Shared.Exceptions.NotValidException(new Report(nameof(LogSync), model.ID.ToString(), messages));
            }
        }
        
        #endregion
    }
}
