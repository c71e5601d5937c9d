/*
 * Exposes HTTP endpoints under crm/api/updates for CRM update runs. Through the shared AppContext,
 * they read the current or latest run, a single run, its paged logs and the schedule, and save a
 * new schedule. Another endpoint stores the overwrite-existing-values setting as a global value.
 * Runs are queued and cancelled through the Hangfire CRMUpdate helpers. Saving settings and
 * queueing a run both call AuthoriseAdministrator first.
 */
using System.Collections.Generic;
using Dorlavex.Controllers;
using Dorlavex.CRM.Models;
using Dorlavex.Hangfire;
using Shared.Helpers;
using System.Web.Http;
using Newtonsoft.Json;
using Dorlavex.Master.Contexts;

namespace Dorlavex.Controllers.API.CRM
{
    [RoutePrefix("crm/api/updates")]
    public class UpdatesController : BaseApiController
    {
        /// <summary>
        /// Body of the settings POST; the overwrite flag is its only value.
        /// </summary>
        public class CRMSettings
        {
            public bool OverwriteExistingValues { get; set; }
        }

        public UpdatesController(IBaseSettingContext baseSettings)
        {
            BaseSettings = baseSettings;
        }

        IBaseSettingContext BaseSettings { get; }

        [HttpPost]
        [Route("{id}/cancel")]
        public void CancelUpdate(int id)
        {
            // Cancellation is handed to the Hangfire CRMUpdate helper with the run id and the
            // current AppContext.
            global::Dorlavex.Hangfire.CRMUpdate.CancelCRMUpdate(id, AppContext);
        }

        [Route("latest-update")]
        [HttpGet]
        public Update GetLatestUpdate()
        {
            return AppContext.CRM.Updates.GetCurrentOrLatestUpdate();
        }

        [Route("{updateID}/logs")]
        [HttpGet]
        public IEnumerable<LogUpdate> GetLogs([FromUri] int updateID, [FromUri] PageRequest pageRequest)
        {
            // GetAll returns one page of logs for this run together with the total count across
            // all pages.
            var result = AppContext.CRM.LogUpdates.GetAll(pageRequest, updateID);
            // The total goes into response headers, so the body carries only the current page's
            // entries.
            AddEnumerableHeaders(result.TotalCount);
            return result.Results;
        }

        [HttpGet]
        [Route("schedule")]
        public UpdateSchedule GetSchedule()
        {
            // When no scheduled update exists, the null-conditional makes the endpoint return null
            // instead of throwing.
            return AppContext.CRM.Updates.GetScheduledUpdate()?.Schedule;
        }

        [Route("{id}")]
        [HttpGet]
        public Update GetUpdate(int id)
        {
            return AppContext.CRM.Updates.GetByID(id);
        }

        [HttpPut]
        [Route("schedule")]
        public UpdateSchedule PutSchedule([FromBody] UpdateSchedule schedule)
        {
            AppContext.CRM.Updates.UpdateSchedule(schedule);
            // Reads the schedule back after saving, so the response shows what was stored rather
            // than echoing the request.
            return AppContext.CRM.Updates.GetScheduledUpdate().Schedule;
        }

        [Route("settings")]
        [HttpPost]
        public void SaveSettings([FromBody] CRMSettings settings)
        {
            AppContext.CRM.AuthoriseAdministrator();

            // The flag is stored as the string form of the bool, so true is saved as "True" and
            // false as "False".
            BaseSettings.SetGlobalValue("DorlavexCRM:OverwriteExistingValues", settings.OverwriteExistingValues.ToString(), false);
        }

        [Route("update-contacts")]
        [HttpPut]
        public Update UpdateContacts()
        {
            AppContext.CRM.AuthoriseAdministrator();
            // Both checks run before anything is queued, so a rejected request leaves no new run
            // behind.
            AppContext.CRM.Updates.AssertCanQueueUpdate();

            // The helper returns the new run's id, which is then reloaded so the caller gets the
            // stored Update.
            var updateId = global::Dorlavex.Hangfire.CRMUpdate.QueueCRMUpdate(AppContext, null);
            return AppContext.CRM.Updates.GetByID(updateId);
        }
    }
}
