/*
 * Records and reads the SQL history of sync scripts through Entity Framework. When an update
 * changes the SQL, CreateFromSyncScriptUpdate may first record the previous SQL, if the script has
 * no history or its latest entry holds different SQL, and then records the new SQL. Each record
 * passes through CreateFromSyncScript, which stamps the user and current UTC time, and then
 * Create, which validates, saves and copies back the generated ID. Reads and comment edits demand
 * a superuser, while Create itself checks no permission.
 */
using FluentValidation.Results;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.History;
using Dorlavex.Sync.Entities;
using Shared;
using Shared.DateTimeProvider;
using Shared.EF.Context;
using Shared.Exceptions;
using Shared.Validation;
using System;
using System.Linq;
using Shared.Helpers;
using Dorlavex.SharedModels;
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Master.Contexts.Histories
{
    public class SyncScriptHistoryContext : EntityContext<SyncScriptHistory, EFSyncScriptHistory>, ISyncScriptHistoryContext
    {
        private ISyncEntities SyncEntities { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private IDateTimeProvider DateTimeProvider { get; }

        public SyncScriptHistoryContext(
            ISyncEntities syncEntities,
            IAuthorisationRequestor authorisationRequestor,
            IDateTimeProvider dateTimeProvider) : base(syncEntities)
        {
            SyncEntities = syncEntities;
            AuthorisationRequestor = authorisationRequestor;
            DateTimeProvider = dateTimeProvider;
        }

        public void Create(SyncScriptHistory model)
        {
            // Validation throws NotValidException before the entity is added, so an invalid model
            // is never saved.
            Validate(model);

            // Create new EntityFramework Entity
            var efEntity = new EFSyncScriptHistory();

            // Map Model ot Entity
            MapModelToEntity(model, efEntity);

            // Add to context
            SyncEntities.EFSyncScriptHistories.Add(efEntity);

            // Save Changes
            SyncEntities.SaveChanges();
            // Set the model ID to the Entity ID
            model.ID = efEntity.ID;
        }

        /// <summary>
        /// The SQL comparison is ordinal string equality, case included, and needs the updated
        /// model's SQL to be non-null.
        /// </summary>
        public void CreateFromSyncScriptUpdate(SyncScript updatedModel, SyncScript previousModel, string comment, string principalName)
        {
            //If SQLs for prev and updated are identical then return - no history record required.
            if (updatedModel.SQL.Equals(previousModel.SQL)) return;

            // This lookup demands a superuser, so the whole update path fails for anyone else
            // before writing.
            var latestHistory = GetLatestForScriptID(updatedModel.ID);

            //Initially we need to double up and create a history for prev first.
            previousModel.ModifiedOn = DateTimeProvider.GetDateTimeUtcNow();
            // Example: SQL changed from A to B with no history gives two rows, A with the
            // no-history comment then B; if the latest history already holds A, only B is written.
            if(latestHistory == null)
            {
                CreateFromSyncScript(previousModel, Language.SyncScriptHadNoHistory, principalName);
            }
            else if (!previousModel.SQL.Equals(latestHistory.SQL))
            {
                CreateFromSyncScript(previousModel, Language.SyncScriptSqlDidNotMatchLatestHistory, principalName);
            }
            //Then mockup the actual record.
            CreateFromSyncScript(updatedModel, comment, principalName);
        }

        public void CreateFromSyncScript(SyncScript syncScriptModel, string comment, string principalName)
        {
            var username = AuthorisationRequestor.Username;
            // The shared dorlavex account gets the principal appended, e.g. principal ops1 gives
            // dorlavex (ops1); other usernames are stored unchanged.
            if(username == "dorlavex")
            {
                username = principalName != null ? $"dorlavex ({principalName})" : "dorlavex";
            }

            var history = new SyncScriptHistory()
            {
                SQL = syncScriptModel.SQL,
                ScriptID = syncScriptModel.ID,
                Username = username,
                UserID = AuthorisationRequestor.ID,
                Comment = comment,
                ModifiedOn = DateTimeProvider.GetDateTimeUtcNow()
            };

            Create(history);
        }

        public SyncScriptHistory GetByID(int id)
        {
            AuthorisationRequestor.AuthoriseSuperuser();

            var entity = GetEntityByID(id);

            return CreateModelFromEntity(entity);
        }

        public SyncScriptHistory GetLatestForScriptID(int scriptID)
        {
            AuthorisationRequestor.AuthoriseSuperuser();
            // Every history row of the script is loaded into memory before the latest is chosen.
            var entities = SyncEntities.EFSyncScriptHistories.Where(ssHist => ssHist.ScriptID == scriptID).ToList();
            if (!entities.Any())
            {
                return null;
            }

            // Rows with the same newest ModifiedOn are resolved by list order, taking the first.
            var latestModifiedOn = entities.Max(ssHist => ssHist.ModifiedOn);
            var entity = entities.FirstOrDefault(ssHist => ssHist.ModifiedOn.Equals(latestModifiedOn));
            return CreateModelFromEntity(entity);
        }

        public PageResponse<SyncScriptHistory> GetAllForScript(PageRequest request, int syncScriptID)
        {
            AuthorisationRequestor.AuthoriseSuperuser();
            var entityQuery = SyncEntities.EFSyncScriptHistories.Where(ssHist => ssHist.ScriptID == syncScriptID);

            // Paging and the total count come from EntityQueryFactory applied to the unpaged
            // filter.
            var (entityPageQuery, resultsCount) = EntityQueryFactory.GetEntityPageQueryWithTotalCount(entityQuery, request);

            return new PageResponse<SyncScriptHistory>(CreateModelsFromEntities(entityPageQuery), resultsCount);
        }

        public void PatchScriptHistoryComment(int historyID, string comment)
        {
            AuthorisationRequestor.AuthoriseSuperuser();
            // The comment is set on the tracked entity and saved straight away, without going
            // through Validate.
            var syncScriptHistoryToUpdate = GetEntityByID(historyID);
            syncScriptHistoryToUpdate.Comment = comment;
            SyncEntities.SaveChanges();
        }

        void Validate(SyncScriptHistory model)
        {
            var validationResult = ValidateModel(model);
            if (validationResult.Any())
            {
                throw new NotValidException(
                    new Report("SyncScriptHistory", model.ID.ToString(),
                       validationResult));
            }
        }
    }
}
