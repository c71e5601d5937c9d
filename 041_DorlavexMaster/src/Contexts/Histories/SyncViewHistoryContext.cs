/*
 * Records and reads the SQL history of sync views, which arrive as ItemDto objects. An update that
 * changes the SQL may first record the previous SQL, when the view has no history or its latest
 * entry holds different SQL. It then records the new SQL with the caller's comment, each record
 * getting the current user and UTC time. Create and every read or comment edit first call
 * Authorise, so all writes and reads need the Administration_SyncViews permission.
 */
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Master.Models.History;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Shared.DateTimeProvider;
using Shared.EF.Context;
using Shared.Exceptions;
using Shared.Validation;
using System;
using System.Linq;
using Shared.Helpers;
using Dorlavex.SharedModels;


namespace Dorlavex.Master.Contexts.Histories
{
    public class SyncViewHistoryContext : EntityContext<SyncViewHistory, EFSyncViewHistory>, ISyncViewHistoryContext
    {
        private ISyncEntities SyncEntities { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private IDateTimeProvider DateTimeProvider { get; }

        public SyncViewHistoryContext(
            ISyncEntities syncEntities,
            IAuthorisationRequestor authorisationRequestor,
            IDateTimeProvider dateTimeProvider) : base(syncEntities)
        {
            SyncEntities = syncEntities;
            AuthorisationRequestor = authorisationRequestor;
            DateTimeProvider = dateTimeProvider;
        }

        public void Create(SyncViewHistory model)
        {
            // The permission check sits inside Create, so direct creation and each of the two
            // records of an update are checked.
            Authorise();

            Validate(model);

            // Create new EntityFramework Entity
            var efEntity = new EFSyncViewHistory();

            // Map Model ot Entity
            MapModelToEntity(model, efEntity);

            // Add to context
            SyncEntities.EFSyncViewHistories.Add(efEntity);

            // Save Changes
            SyncEntities.SaveChanges();
            // Set the model ID to the Entity ID
            model.ID = efEntity.ID;
        }

        /// <summary>
        /// The SQL comparison is ordinal and case-sensitive, and needs the updated model's SQL to
        /// be non-null.
        /// </summary>
        public void CreateFromSyncViewUpdate(ItemDto updatedModel, ItemDto previousModel, string comment, string principalName)
        {
            //If SQLs for prev and updated are identical then return - no history record required.
            if (updatedModel.SQL.Equals(previousModel.SQL)) return;

            // The lookup authorises too, so a caller without the permission fails here before
            // anything is written.
            var latestHistory = GetLatestForViewID(updatedModel.ID);

            //Initially we need to double up and create a history for prev first.
            if (latestHistory == null)
            {
                // Example: SQL changed from A to B while the latest history holds C gives two
                // rows, A with the mismatch comment then B; with latest history A, only B is
                // written.
                CreateFromSyncView(previousModel, Language.SyncViewHadNoHistory, principalName);
            }
            else if(!previousModel.SQL.Equals(latestHistory.SQL))
            {
                CreateFromSyncView(previousModel, Language.SyncViewSqlDidNotMatchLatestHistory, principalName);
            }
            //Then mockup the actual record.
            CreateFromSyncView(updatedModel, comment, principalName);
        }

        public void CreateFromSyncView(ItemDto syncViewModel, string comment, string principalName)
        {
            var username = AuthorisationRequestor.Username;
            if(username == "dorlavex")
            {
                // Example: principal ops1 under the shared dorlavex account is stored as dorlavex
                // (ops1); a null principal leaves plain dorlavex.
                username = principalName != null ? $"dorlavex ({principalName})" : "dorlavex";
            }

            var history = new SyncViewHistory()
            {
                SQL = syncViewModel.SQL,
                SyncViewID = syncViewModel.ID,
                Username = username,
                UserID = AuthorisationRequestor.ID,
                Comment = comment,
                ModifiedOn = DateTimeProvider.GetDateTimeUtcNow()
            };

            Create(history);
        }

        public SyncViewHistory GetByID(int id)
        {
            Authorise();

            var entity = GetEntityByID(id);

            return CreateModelFromEntity(entity);
        }

        public SyncViewHistory GetLatestForViewID(int viewID)
        {
            Authorise();

            // All history rows for the view are loaded before the newest ModifiedOn is found, and
            // a tie goes to the first row in list order.
            var entities = SyncEntities.EFSyncViewHistories.Where(svHist => svHist.SyncViewID == viewID).ToList();
            if(!entities.Any())
            {
                return null;
            }
            var latestModifiedOn = entities.Max(svHist => svHist.ModifiedOn);
            var entity = entities.FirstOrDefault(svHist => svHist.ModifiedOn.Equals(latestModifiedOn));
            return CreateModelFromEntity(entity);
        }

        public PageResponse<SyncViewHistory> GetAllForView(PageRequest request, int syncViewID)
        {
            Authorise();

            var entityQuery = SyncEntities.EFSyncViewHistories.Where(ssHist => ssHist.SyncViewID == syncViewID);

            // Paging and the total count come from EntityQueryFactory over the unpaged filter.
            var (entityPageQuery, resultsCount) = EntityQueryFactory.GetEntityPageQueryWithTotalCount(entityQuery, request);

            return new PageResponse<SyncViewHistory>(CreateModelsFromEntities(entityPageQuery), resultsCount);
        }

        public void PatchViewHistoryComment(int historyID, string comment)
        {
            Authorise();

            // Changes only the comment on the tracked entity and saves it, without running
            // Validate.
            var syncViewHistoryToUpdate = GetEntityByID(historyID);
            syncViewHistoryToUpdate.Comment = comment;
            SyncEntities.SaveChanges();
        }

        void Validate(SyncViewHistory model)
        {
            var validationResult = ValidateModel(model);

            if (validationResult.Any())
            {
                throw new NotValidException(
                    new Report("SyncViewHistory", model.ID.ToString(),
                       validationResult));
            }
        }
        private void Authorise()
        {
            // The permission name is a fixed string checked on every call, and failure throws
            // NotAuthorisedException.
            if (!AuthorisationRequestor.IsAuthorised("Administration_SyncViews"))
            {
                throw new NotAuthorisedException();
            }
        }
    }
}
