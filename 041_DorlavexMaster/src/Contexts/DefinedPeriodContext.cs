/*
 * Creates, reads, updates and deletes defined periods for a database. Each period is either
 * database-wide (UserID null) or owned by one user. Create and Update both run Validate first,
 * which adds a per-database name uniqueness check and an apostrophe ban to the ValidateModel
 * results; they then map the model onto an entity and save. Delete checks administration rights
 * through AuthorisationRequestor before removing the row. Most Find and Is methods filter inside
 * the database query, while GetAllForDatabase and GetAllForDatabaseAndUser filter in memory over
 * the GetAll results.
 */
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Models = Dorlavex.Master.Models;
using Entities = Dorlavex.Master.Entities;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Transactions;
using Dorlavex.SharedModels;

namespace Dorlavex.Master.Contexts
{
    public class DefinedPeriodContext : EntityContext<Models.DefinedPeriod, Entities.DefinedPeriod>, IInternalDefinedPeriodContext
    {
        #region Dependencies

        private IMasterEntities MasterEntities { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }

        #endregion

        #region Constructor

        public DefinedPeriodContext(
            IMasterEntities masterEntities,
            IAuthorisationRequestor authorisationRequestor)
            : base(masterEntities)
        {
            MasterEntities = masterEntities;
            AuthorisationRequestor = authorisationRequestor;
        }

        #endregion

        #region IDefinedPeriodContext Methods

        public void Create(Models.DefinedPeriod model)
        {
            Validate(model);

            var definedPeriod = new Entities.DefinedPeriod();
            MapModelToEntity(model, definedPeriod);

            MasterEntities.DefinedPeriods.Add(definedPeriod);
            MasterEntities.SaveChanges();

            // The key is known only after SaveChanges, so it is copied back onto the caller's
            // model at this point.
            model.ID = definedPeriod.ID;        
        }
        
        public void CreateMany(List<Models.DefinedPeriod> models)
        {
            // Each Create saves on its own, but every save shares the ambient transaction. If any
            // model fails, ts.Complete is skipped and disposing the scope rolls back the earlier
            // saves. An empty list completes with no writes.
            using (TransactionScope ts = TransactionUtilities.WithDefaultTransactionScope())
            {
                foreach (var model in models)
                {
                    Create(model);
                }
                ts.Complete();
            }
        }

        public void Delete(int id)
        {
            var efDefinedPeriod = GetEntityByID(id);

            // A database-wide period needs the right to administer "Databases". A user-owned
            // period needs the requestor's ID to equal its UserID. Any other combination throws
            // before the removal.
            if (!CanAdministerPeriod(efDefinedPeriod))
            {
                throw new NotAuthorisedException(Language.YouAreNotAuthorisedToAdministerThisDefinedPeriod);
            }

            MasterEntities.DefinedPeriods.Remove(efDefinedPeriod);
            MasterEntities.SaveChanges();
        }

        public bool DoesDefinedPeriodExist(int definedPeriodID)
        {
            return MasterEntities.DefinedPeriods
                .Any(dp => dp.ID == definedPeriodID);
        }

        /// <summary>
        /// Unlike FindDatabaseDefinedPeriods, this also returns user-owned periods, because UserID
        /// is not filtered.
        /// </summary>
        public IEnumerable<Models.DefinedPeriod> FindAllDefinedPeriodsForDatabaseAndPeriodType(int databaseID, int periodTypeId)
        {
            return CreateModelsFromEntities(MasterEntities.DefinedPeriods
                    .Where(dp => dp.DatabaseID == databaseID && dp.PeriodTypeID == periodTypeId));
        }

        public Models.DefinedPeriod FindByDatabaseIDAndName(int databaseID, string name)
        {
            // SingleOrDefault throws if two periods in the database share the name, whoever owns
            // them. Null means none exists.
            var definedPeriod = MasterEntities.DefinedPeriods
                .SingleOrDefault(dp => dp.DatabaseID == databaseID && dp.Name == name);

            return definedPeriod == null ? null : CreateModelFromEntity(definedPeriod);
        }

        public IEnumerable<Models.DefinedPeriod> FindDatabaseDefinedPeriods(int databaseID)
        {
            IQueryable<Entities.DefinedPeriod> definedPeriods = MasterEntities.DefinedPeriods
                .Where(dp => dp.DatabaseID == databaseID && dp.UserID == null);

            return CreateModelsFromEntities(definedPeriods);
        }

        public PageResponse<Models.DefinedPeriod> GetAll(PageRequest request)
        {
            int resultCount;
            // The null argument passes no filter, so the request's sort, skip and take apply
            // across the periods of every database. resultCount is filled by Query and returned
            // with the page.
            var definedPeriods = Query(out resultCount,
                                         null,
                                         request.SortColumn,
                                         request.SortDescending,
                                         request.Skip,
                                         request.Take);

            return new PageResponse<Models.DefinedPeriod>(CreateModelsFromEntities(definedPeriods), resultCount);
        }

        public IEnumerable<Models.DefinedPeriod> GetAll()
        {
            // Uses a default PageRequest, so the rows are whatever Query yields for that request's
            // default sort, skip and take.
            var request = new PageRequest();
            return GetAll(request).Results;
        }

        public IEnumerable<Models.DefinedPeriod> GetAllForDatabase(int databaseID)
        {
            // Filtering runs in memory over the GetAll() results, not in the database query.
            return GetAll().Where(p => p.DatabaseID == databaseID && p.UserID == null);
        }

        public IEnumerable<Models.DefinedPeriod> GetAllForDatabaseAndUser(int databaseID, int userID)
        {
            // Returns database-wide periods plus those owned by userID. Other users' periods are
            // left out.
            return GetAll().Where(p => p.DatabaseID == databaseID 
                && (p.UserID == null
                    || p.UserID == userID));
        }

        public Models.DefinedPeriod GetByID(int id)
        {
            var definedPeriod = GetEntityByID(id);
            return CreateModelFromEntity(definedPeriod);
        }

        public IEnumerable<Models.DefinedPeriod> GetOtherPeriodsForDatabase(int databaseID, int periodID)
        {
            return GetAllForDatabase(databaseID)
                .Where(p => p.ID != periodID);
        }

        public string GetNameByID(int id)
        {
            // FindEntityByID may yield null, which the null-conditional turns into a null name
            // instead of an exception.
            var record = FindEntityByID(id);
            return record?.Name;
        }

        public void Update(Models.DefinedPeriod model)
        {
            Validate(model);

            // Validate has already run, so an invalid model never reaches the loaded entity.
            var definedPeriod = GetEntityByID(model.ID);
            MapModelToEntity(model, definedPeriod);

            MasterEntities.SaveChanges();
        }

        public bool DoesDefinedPeriodBelongToDatabase(int definedPeriodID, int databaseID)
        {
            // Only database-wide periods count, so a user-owned period in this database gives
            // false.
            return GetGlobalForDatabaseID(databaseID).Any(d => d.ID == definedPeriodID);
        }
        #endregion

        #region Internal Methods

        internal IEnumerable<Entities.DefinedPeriod> GetGlobalForDatabaseID(int databaseID)
        {
            // The query is returned typed as IEnumerable, so LINQ applied by callers, such as Any
            // in DoesDefinedPeriodBelongToDatabase, runs in memory over the fetched rows.
            return MasterEntities.DefinedPeriods
                .Where(dp => dp.UserID == null && dp.DatabaseID == databaseID);
        }

        #endregion

        #region Private Methods

        private bool CanAdministerPeriod(Entities.DefinedPeriod definedPeriod)
        {
            return (definedPeriod.UserID == null && AuthorisationRequestor.CanAdminister("Databases")) || definedPeriod.UserID == AuthorisationRequestor.ID;
        }

        private void Validate(Models.DefinedPeriod model)
        {
            var messages = ValidateModel(model);

            // Excluding model.ID lets an update keep its own name. Example: renaming period 7 in
            // database 5 to Q1 fails with NOT_UNIQUE if period 9 in database 5 is already Q1.
            // Owners are ignored, so user-owned and database-wide periods share one set of names
            // per database.
            if (MasterEntities.DefinedPeriods
                .Any(dp => dp.ID != model.ID && dp.DatabaseID == model.DatabaseID && dp.Name == model.Name))
            {
                messages.Add(new Shared.Validation.Message("Name", "NOT_UNIQUE"));
            }

            if (model.Name.Contains("'"))
            {
                messages.Add(new Shared.Validation.Message("Name", "INVALID_VALUE"));
            }

            // All messages are collected before throwing, so one NotValidException reports every
            // problem together, keyed by the model's ID.
            if (messages.Any())
            {
                throw new Shared.Exceptions.NotValidException(new Shared.Validation.Report("DefinedPeriod", model.ID.ToString(), messages));
            }
        }                

        public bool IsDatabaseDefinedPeriodNameUsed(string name, int databaseID, int periodID)
        {
            // Checks database-wide periods only, skipping periodID so that a period being renamed
            // does not clash with itself.
            return MasterEntities.DefinedPeriods
                .Any(p => p.Name == name && p.DatabaseID == databaseID && p.ID != periodID && p.UserID == null);
        }

        public bool IsDatabaseDefinedPeriodNameUsedExcludingID(string name, int databaseID)
        {
            // No ID is excluded here: every database-wide period in the database counts.
            return MasterEntities.DefinedPeriods
                .Any(p => p.Name == name && p.DatabaseID == databaseID && p.UserID == null);
        }

        public bool IsUserDefinedPeriodNameUsed(string name, int databaseID, int periodID, int userID)
        {
            // Limited to one user's own periods in the database; database-wide names are not
            // checked.
            return MasterEntities.DefinedPeriods.Any(p => p.Name == name && p.DatabaseID == databaseID && p.ID != periodID && p.UserID == userID);
        }
        #endregion
    }
}
