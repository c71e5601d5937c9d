/*
 * Manages the moments of a custom period type under api/period-types/{periodTypeId}/moments:
 * create one or many, read one or all, update one, or replace them from a sync item. Every action
 * first checks the CustomPeriodTypes permission and loads the period type, answering 404 when it
 * is missing. Writes are refused with 403 while the period type belongs to any solution. They
 * validate input before mapping web Moment models onto master CustomPeriod entities and commit
 * through master.SaveChanges. The sync replacement instead loads periods through
 * CustomPeriodLoader and then sets database build triggers.
 */
using Dorlavex.Master.Contexts.Database;
using Shared.Web.ActionFilters;
using Dorlavex.Models.Helpers;
using Dorlavex.Models.Mappers;
using Dorlavex.Models.Sync;
using Dorlavex.Models.Validators;
using Dorlavex.MultiLingual.LanguageResources;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/period-types/{periodTypeId}/moments")]
    [WebApiLanguageFilter]
    public class MomentController : LegacyBaseSyncApiController
    {
        public MomentController(IDatabaseBuildFlagManager databaseBuildFlagManager)
        {
            DatabaseBuildFlagManager = databaseBuildFlagManager;
        }

        /// <summary>
        /// Used only by the sync replacement, to flag builds after the period type changes.
        /// </summary>
        private IDatabaseBuildFlagManager DatabaseBuildFlagManager { get; }

        [LegacyExceptionFilter]
        [HttpPost]
        [Route("bulk")]
        public void CreateMultiplePeriodTypeMoments(int periodTypeId,
            [FromBody] List<Dorlavex.Models.WebApi.Moment> moments)
        {
            Authorise("CustomPeriodTypes");

            var periodType = GetMasterEntityOrThrowNotFound<Dorlavex.Models.Master.CustomPeriodType>(periodTypeId);
            // A period type tied to any solution is read-only here; Count() > 0 means at least one
            // solution.
            if (periodType.Solutions.Count() > 0)
                ThrowExceptionWithMessage(HttpStatusCode.Forbidden, Language.PeriodTypeIsPartOfASolution);

            // The collection validator also receives master, unlike the single-moment validator.
            var validator = new MomentsCollectionValidator(moments, periodType, master);
            validator.Validate();

            var momentMapper = new MomentMapper();
            var momentsConverted = momentMapper.WebApiToMasterMany(moments);
            // All converted moments are added before a single SaveChanges call.
            foreach (var moment in momentsConverted)
                periodType.CustomPeriods.Add(moment);
            master.SaveChanges();
        }

        [LegacyExceptionFilter]
        [HttpPost]
        [Route("")]
        public void CreatePeriodTypeMoment(int periodTypeId, [FromBody] Dorlavex.Models.WebApi.Moment moment)
        {
            Authorise("CustomPeriodTypes");

            var periodType = GetMasterEntityOrThrowNotFound<Dorlavex.Models.Master.CustomPeriodType>(periodTypeId);
            if (periodType.Solutions.Count() > 0)
                ThrowExceptionWithMessage(HttpStatusCode.Forbidden, Language.PeriodTypeIsPartOfASolution);

            var validator = new MomentValidator(moment, periodType);
            validator.Validate();

            var momentMapper = new MomentMapper();
            var momentEntity = momentMapper.WebApiToMaster(moment);
            periodType.CustomPeriods.Add(momentEntity);
            master.SaveChanges();
        }

        [LegacyExceptionFilter]
        [HttpGet]
        [Route("{momentId}")]
        public Dorlavex.Models.WebApi.Moment GetPeriodTypeMoment(int periodTypeId, int momentId)
        {
            Authorise("CustomPeriodTypes");

            // The period type is loaded only so that a missing one gives 404; the moment is then
            // fetched by its own id.
            GetMasterEntityOrThrowNotFound<Dorlavex.Models.Master.CustomPeriodType>(periodTypeId);
            var moment = GetMasterEntityOrThrowNotFound<Dorlavex.Models.Master.CustomPeriod>(momentId);

            var momentMapper = new MomentMapper();
            return momentMapper.MasterToWebApi(moment);
        }

        [LegacyExceptionFilter]
        [HttpGet]
        [Route("")]
        public List<Dorlavex.Models.WebApi.Moment> GetPeriodTypeMoments(int periodTypeId)
        {
            Authorise("CustomPeriodTypes");

            var periodType = GetMasterEntityOrThrowNotFound<Dorlavex.Models.Master.CustomPeriodType>(periodTypeId);
            var momentMapper = new MomentMapper();
            return momentMapper.MasterToWebApiMany(periodType.CustomPeriods).ToList();
        }

        [LegacyExceptionFilter]
        [HttpPut]
        [Route("")]
        public IHttpActionResult ReplaceMomentsFromSyncItem(int periodTypeId,
            [FromBody] Dorlavex.Models.WebApi.SyncItemByNames syncItemByNames)
        {
            Authorise("CustomPeriodTypes");

            var periodType = GetMasterEntityOrThrowNotFound<Dorlavex.Models.Master.CustomPeriodType>(periodTypeId);
            // A period type already fed from a sync item gets a 400 response, returned directly
            // and checked before the solution test.
            if (periodType.SyncItemName != null)
                return BadRequest(Language.ThePeriodTypeIsASyncPeriodType);
            if (periodType.Solutions.Count() > 0)
                ThrowExceptionWithMessage(HttpStatusCode.Forbidden, Language.PeriodTypeIsPartOfASolution);

            var validator = new SyncItemByNamesValidator(syncItemByNames);
            validator.Validate();

            // SingleOrDefault returns null when nothing matches and throws
            // InvalidOperationException if two sources, or two items within a source, share the
            // name. A missing source or item ends in 409.
            var source = sync.Sources.SingleOrDefault(s => s.Name == syncItemByNames.SyncSourceName);
            var item = source?.Items.SingleOrDefault(i => i.Name == syncItemByNames.SyncItemName);
            if (item == null)
                ThrowExceptionWithMessage(HttpStatusCode.Conflict, Language.TheSyncItemDoesNotExist);

            var periodLoader = new CustomPeriodLoader(master, periodType);
            // The loader reads from the sync database through its connection string and fills the
            // period type's custom periods.
            periodLoader.LoadFromSyncItem(DorlavexSync.SqlConnectionString().ConnectionString, item);

            // Build triggers are set only after loading has succeeded.
            DatabaseBuildFlagManager.SetBuildTriggersAfterCustomPeriodTypeUpdate(periodTypeId);

            // The response body is the number of custom periods after loading.
            return Ok(periodType.CustomPeriods.Count());
        }

        [LegacyExceptionFilter]
        [HttpPut]
        [Route("{momentId}")]
        public void UpdatePeriodTypeMoment(int periodTypeId, int momentId, [FromBody] Dorlavex.Models.WebApi.Moment moment)
        {
            Authorise("CustomPeriodTypes");

            var periodType = GetMasterEntityOrThrowNotFound<Dorlavex.Models.Master.CustomPeriodType>(periodTypeId);
            if (periodType.Solutions.Count() > 0)
                ThrowExceptionWithMessage(HttpStatusCode.Forbidden, Language.PeriodTypeIsPartOfASolution);

            var existingMoment = GetMasterEntityOrThrowNotFound<Dorlavex.Models.Master.CustomPeriod>(momentId);
            // The moment must belong to this period type; one that exists under another period
            // type also answers 404, before validation runs.
            if (!periodType.CustomPeriods.Contains(existingMoment))
                throw new HttpResponseException(HttpStatusCode.NotFound);
            var validator = new MomentValidator(moment, periodType);
            validator.Validate();

            var momentMapper = new MomentMapper();
            // Properties are copied onto the loaded entity rather than replacing it, then saved.
            momentMapper.CopyWebApiPropertiesToMaster(moment, existingMoment);
            master.SaveChanges();
        }
    }
}
