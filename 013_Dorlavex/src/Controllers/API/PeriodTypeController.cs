/*
 * Serves the create, read, update and delete endpoints for custom period types under
 * api/period-types, each first checking the CustomPeriodTypes permission. PeriodTypeMapper
 * converts between Web API models and master entities, and changes are saved through the master
 * context inherited from the base controller. Creation runs inside a transaction that may load
 * periods from a sync item and then synchronises defined periods. Updates and deletes refuse
 * period types that belong to a solution and set database build triggers for the changed type.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Web.Http;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Models.DefinedPeriods;
using Dorlavex.Models.Helpers;
using Dorlavex.Models.Master;
using Dorlavex.Models.Mappers;
using Dorlavex.Models.Sync;
using Dorlavex.Models.Validators;
using Dorlavex.Models.WebApi;
using Dorlavex.MultiLingual.LanguageResources;
using Shared.Web.ActionFilters;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/period-types")]
    [WebApiLanguageFilter]
    public class PeriodTypeController : LegacyBaseSyncApiController
    {
        /// <summary>
        /// Five of these dependencies are used only for the defined-period synchronisation after
        /// creation; the build flag manager sets build triggers after updates and deletes.
        /// </summary>
        public PeriodTypeController(ICustomPeriodContext customPeriodContext, ICustomPeriodTypeContext customPeriodTypeContext, IDatabaseBuildFlagManager databaseBuildFlagManager, IDefinedPeriodContext definedPeriodContext, IDatabaseRepository databaseRepository, IDatabaseMetadataProvider databaseMetadataProvider)
        {
            CustomPeriodContext = customPeriodContext;
            CustomPeriodTypeContext = customPeriodTypeContext;
            DatabaseBuildFlagManager = databaseBuildFlagManager;
            DefinedPeriodContext = definedPeriodContext;
            DatabaseRepository = databaseRepository;
            DatabaseMetadataProvider = databaseMetadataProvider;
        }

        private ICustomPeriodContext CustomPeriodContext { get; }
        private ICustomPeriodTypeContext CustomPeriodTypeContext { get; }
        private IDatabaseBuildFlagManager DatabaseBuildFlagManager { get; }
        private IDefinedPeriodContext DefinedPeriodContext { get; }
        private IDatabaseRepository DatabaseRepository { get; }
        private IDatabaseMetadataProvider DatabaseMetadataProvider { get; }


        #region post methods

        //For creating the new period type
        [LegacyExceptionFilter]
        [HttpPost]
        [Route("")]
        public PeriodType CreatePeriodType(PeriodType periodType)
        {
            Authorise("CustomPeriodTypes");

            //validate data
            new PeriodTypeValidator(periodType, master, sync).Validate();

            //get the mapper
            var pMapper = new PeriodTypeMapper();
            // The same mapper instance later turns the saved entity back into the returned model.
            var mPeriodType = pMapper.WebApiToMaster(periodType);

            using (var masterTransaction = master.Database.BeginTransaction())
            {
                try
                {
                    // Saving first gives the new entity its database ID while the transaction is
                    // still open, so the loader can attach periods to it and a later failure can
                    // still undo the insert.
                    master.CustomPeriodTypes.Add(mPeriodType);
                    // This has to be saved first so the periodtype can be synced
                    master.SaveChanges();

                    //if there is a sync item, get the items
                    if(!String.IsNullOrWhiteSpace(mPeriodType.SyncItemName))
                    {
                        // Source and item are matched by name, and SingleOrDefault throws if more
                        // than one matches, which sends control to the rollback in the catch
                        // below.
                        var source = sync.Sources.SingleOrDefault(s => s.Name == mPeriodType.SyncSourceName);
                        var item = source?.Items.SingleOrDefault(i => i.Name == mPeriodType.SyncItemName);
                        var loader = new CustomPeriodLoader(master, mPeriodType);
                        loader.LoadFromSyncItem(DorlavexSync.SqlConnectionString().ConnectionString, item);
                    }

                    masterTransaction.Commit();

                    // Periods need to be synchronised else its very confusing for new users in
                    // the wizard as they choose to create the periods after they've just created
                    // the custom period type.
                    var command = new DefinedPeriodsSynchroniserCommand()
                    {
                        CustomPeriodType = mPeriodType.ID,
                    };

                    // The synchroniser receives a function rather than metadata, so metadata for a
                    // database is fetched by its ID only when the synchroniser calls it.
                    var databaseGetter = new Func<Dorlavex.Master.Models.Database, Dorlavex.Database.Metadata.DatabaseMetadata>(database =>
                    {
                        return DatabaseMetadataProvider.GetMetadata(database.ID);
                    });
                    // This runs after the commit and uses the ID the new period type received when
                    // it was first saved.
                    new DefinedPeriodsSynchroniser(
                        DatabaseRepository,
                        CustomPeriodContext,
                        CustomPeriodTypeContext,
                        DefinedPeriodContext,
                        databaseGetter
                        ).Handle(command);
                }
                catch (Exception)
                {
                    // Rolls the transaction back and rethrows the original exception so the
                    // exception filters build the response.
                    masterTransaction.Rollback();
                    throw;
                }
            }

            return pMapper.MasterToWebApi(mPeriodType);
        }
        #endregion post methods

        #region delete methods

        /// <summary>
        /// For removing multiple period types
        /// </summary>
        /// <param name="periodTypeIDs"></param>
        [LegacyExceptionFilter]
        [HttpDelete]
        [Route("")]
        public void DeleteMultiplePeriodTypes([FromUri] IEnumerable<int> periodTypeIDs)
        {
            Authorise("CustomPeriodTypes");

            // A missing ID list is rejected as a bad request before any lookup.
            if (periodTypeIDs == null)
            {
                ThrowExceptionWithMessage(HttpStatusCode.BadRequest, Language.InvalidParameters);
            }

            // Removals are only tracked inside the loop and stored by the single SaveChanges after
            // it, so an exception part-way leaves none of them saved.
            foreach (var periodTypeID in periodTypeIDs)
            {
                var periodType = GetMasterEntityOrThrowNotFound<CustomPeriodType>(periodTypeID);
                if (periodType.Solutions.Count() > 0)
                {
                    ThrowExceptionWithMessage(HttpStatusCode.Forbidden, string.Format(Language.PeriodType_IsPartOfASolution, periodType.ID));
                }

                master.CustomPeriodTypes.Remove(periodType);

                // Example: for periodTypeIDs=3 and periodTypeIDs=5, both entities are removed and
                // both get build triggers, then one save stores both removals.
                DatabaseBuildFlagManager.SetBuildTriggersAfterCustomPeriodTypeUpdate(periodTypeID);
            }


            master.SaveChanges();
        }

        /// <summary>
        /// Removing a period type
        /// </summary>
        /// <param name="periodTypeId"></param>
        [LegacyExceptionFilter]
        [HttpDelete]
        [Route("{periodTypeId}")]
        public void DeletePeriodType(int periodTypeId)
        {
            Authorise("CustomPeriodTypes");

            // The single delete checks solutions the same way, but its message carries no ID, and
            // build triggers are set only once the save has returned.
            var periodType = GetMasterEntityOrThrowNotFound<CustomPeriodType>(periodTypeId);

            if (periodType.Solutions.Count() > 0)
            {
                ThrowExceptionWithMessage(HttpStatusCode.Forbidden, Language.PeriodTypeIsPartOfASolution);
            }

            master.CustomPeriodTypes.Remove(periodType);
            master.SaveChanges();

            DatabaseBuildFlagManager.SetBuildTriggersAfterCustomPeriodTypeUpdate(periodTypeId);
        }
        #endregion delete methods

        #region get methods

        //For seeing a specific period type
        [LegacyExceptionFilter]
        [HttpGet]
        [Route("{periodTypeId}")]
        public PeriodType GetPeriodType(int periodTypeId, [FromUri] List<string> includes)
        {
            Authorise("CustomPeriodTypes");

            var periodType = GetMasterEntityOrThrowNotFound<CustomPeriodType>(periodTypeId);
            // The includes list from the query string is passed straight to the mapper along with
            // the entity.
            return new PeriodTypeMapper().MasterToWebApi(periodType, includes);
        }


        /// <summary>
        /// Reading all period types
        /// If a property is a lookup, then the id should be returned
        /// Any properties which are lookups should be identified in the route e.g. /period-types&sortColumn=name&includeParameters=false
        /// </summary>
        /// <param name="skip"></param>
        /// <param name="take"></param>
        /// <param name="sortColumn"></param>
        /// <param name="sortDescending"></param>
        /// <param name="properties"></param>
        /// <param name="includes"></param>
        /// <returns></returns>
        [LegacyExceptionFilter]
        [HttpGet]
        [Route("")]
        public IEnumerable<Dictionary<string, object>> GetPeriodTypes(int skip = 0, int take = 0, string sortColumn = "name", bool sortDescending = false, [FromUri] List<string> properties = null, [FromUri] List<string> includes = null)
        {
            Authorise("CustomPeriodTypes");

            // Unlike in the other actions, the mapper here is constructed with sync.
            var pMapper = new PeriodTypeMapper(sync);

            // Sorting defaults to the name column ascending, and skip and take default to 0 before
            // they are passed to the inherited query builder.
            var query = GenerateMasterEntitySetQuery<PeriodType, CustomPeriodType>(pMapper, sortColumn, sortDescending, skip, take);
            // Each mapped period type becomes a dictionary through ToCamelCaseDictionary, with the
            // requested properties list passed along.
            return pMapper.MasterToWebApiMany(query, includes).Select(t => t.ToCamelCaseDictionary(properties));
        }
        #endregion get methods

        #region put methods

        /// <summary>
        /// Updating the period type
        /// </summary>
        /// <param name="periodTypeId"></param>
        /// <param name="periodType"></param>
        [LegacyExceptionFilter]
        [HttpPut]
        [Route("{periodTypeId}")]
        public void UpdatePeriodType(int periodTypeId, [FromBody]PeriodType periodType)
        {
            Authorise("CustomPeriodTypes");

            // The tracked entity is loaded first, so the solution check runs before the incoming
            // model is validated.
            var mPeriodType = GetMasterEntityOrThrowNotFound<CustomPeriodType>(periodTypeId);

            if (mPeriodType.Solutions.Any())
            {
                ThrowExceptionWithMessage(HttpStatusCode.Forbidden, Language.PeriodTypeIsPartOfASolution);
            }

            new PeriodTypeValidator(periodType, master, sync).Validate();

            var mapper = new PeriodTypeMapper();

            // Values are copied onto the loaded entity rather than replacing it, so the save below
            // updates the existing row for periodTypeId.
            mapper.CopyWebApiPropertiesToMaster(periodType, mPeriodType);

            master.SaveChanges();

            // As in the single delete, build triggers are set only after the save has returned.
            DatabaseBuildFlagManager.SetBuildTriggersAfterCustomPeriodTypeUpdate(periodTypeId);
        }
        #endregion put methods
    }
}
