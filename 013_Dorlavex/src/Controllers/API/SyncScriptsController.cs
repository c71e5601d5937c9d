/*
 * Serves sync scripts over HTTP: creating, reading, updating, deleting, reordering, previewing and
 * reverting SQL to an earlier history entry. Create, update and revert each write a history entry
 * naming the session principal as actor, and then read the script back through GetByID. Update and
 * revert load the existing script first, so history can record both the old and the new SQL.
 * Previews are queued and cancelled through the Hangfire SyncScript type, which needs a global::
 * qualified name here.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Http;

using Dorlavex.Master.Contexts.Histories;
using Dorlavex.Master.Models;
using Dorlavex.Models;
using Dorlavex.Models.Hangfire;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.SharedModels;
using Shared.Extensions;
using Shared.Helpers;

using Dorlavex.Master.Contexts;

using NLog;

using SyncScript = Dorlavex.Master.Models.SyncScript;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/sync-scripts")]
    public class SyncScriptsController : BaseApiController
    {
        /// <summary>
        /// This logger is an instance field, unlike the static one in the other controllers, so one
        /// is looked up per controller instance.
        /// </summary>
        private readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public SyncScriptsController(ISyncScriptHistoryContext syncScriptHistoryContext, ISessionPrincipalProvider sessionPrincipalProvider, ISyncScriptContext syncScriptContext, IAuthorisationRequestor authorisationRequestor)
        {
            this.SyncScriptHistoryContext = syncScriptHistoryContext;
            this.SessionPrincipalProvider = sessionPrincipalProvider;
            this.SyncScripts = syncScriptContext;
            this.AuthorisationRequestor = authorisationRequestor;
        }

        private ISyncScriptHistoryContext SyncScriptHistoryContext { get; }
        private ISessionPrincipalProvider SessionPrincipalProvider { get; }
        private ISyncScriptContext SyncScripts { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }

        // POST api/sync-scripts/5/cancel-preview
        [HttpPost]
        [Route("{id}/cancel-preview")]
        public void CancelPreview(int id)
        {
            // The global:: path is needed because the SyncScript alias above points at the Master
            // model, not at this Hangfire type.
            global::Dorlavex.Models.Hangfire.SyncScript.CancelSyncScriptPreview(id, this.AppContext);
        }

        // DELETE api/sync-scripts/5
        [HttpDelete]
        [Route("{id}")]
        public void Delete(int id)
        {
            this.SyncScripts.Delete(id);
        }

        // DELETE api/sync-scripts
        [HttpDelete]
        [Route("")]
        public void Delete([FromUri] List<int> ids)
        {
            this.SyncScripts.Delete(ids);
        }

        // PUT api/sync-scripts/5/demote
        [HttpPut]
        [Route("{id}/demote")]
        public void Demote(int id)
        {
            this.SyncScripts.DemoteInSequence(id);
        }

        // GET api/sync-scripts
        [HttpGet]
        [Route("")]
        public IEnumerable<ApiSyncScript> Get([FromUri] ApiSyncScriptRequest request)
        {
            var response = this.SyncScripts.GetAll(request);

            AddEnumerableHeaders(response.TotalCount);

            // When IncludeSyncSourceName is set, each script on the page costs one Sources lookup
            // inside ContextToApi.
            return response.Results.Select(ss => ContextToApi(ss, request));
        }

        // GET api/sync-scripts/5
        [HttpGet]
        [Route("{id}")]
        public SyncScript GetByID(int id)
        {
            return this.SyncScripts.GetByID(id);
        }

        // GET api/sources/5/sync-scripts
        [HttpGet]
        [Route("~/api/sources/{sourceID}/sync-scripts")]
        public IEnumerable<ApiSyncScript> GetForSource(int sourceID, [FromUri] ApiSyncScriptRequest request)
        {
            // Of the actions in this controller, only this one calls AuthoriseSuperuser.
            this.AuthorisationRequestor.AuthoriseSuperuser();

            var response = this.SyncScripts.GetAllForSource(request, sourceID);

            AddEnumerableHeaders(response.TotalCount);

            return response.Results.Select(ss => ContextToApi(ss, request));
        }

        // GET api/sync-scripts/5/preview-results
        [HttpGet]
        [Route("{id}/preview-results")]
        [PascalCasing]
        public TableResult GetResults(int id, string jobID, [FromUri] TableRequest request)
        {
            return this.SyncScripts.GetPreviewResults(id, jobID, request);
        }

        // POST api/sync-scripts
        [HttpPost]
        [Route("")]
        public SyncScript Post(ApiSyncScript syncScript)
        {
            // The final GetByID uses syncScript.ID after Create, so the caller gets the record as
            // read back from storage.
            this.SyncScripts.Create(syncScript);

            var principal = this.SessionPrincipalProvider.FindSessionPrincipal();
            // The actor is null when no session principal is found, and the history entry is still
            // written.
            var actorIdentification = principal?.Name;

            this.SyncScriptHistoryContext.CreateFromSyncScript(syncScript, syncScript.Comment, actorIdentification);

            Logger.Info(
                "User {username} has created a PostSync Script for {organisation.guid} with subdomain {subdomain}",
                this.AppContext.Username, this.AppContext.Organisation.ID,
                this.AppContext.Organisation.Subdomain.GetValueOrDefault(null));

            return this.SyncScripts.GetByID(syncScript.ID);
        }

        // POST api/sync-scripts/5/preview
        [HttpPost]
        [Route("{id}/preview")]
        public SyncScript PostPreview(int id, [FromBody] SyncScriptPreviewModel model)
        {
            // The SQL to preview comes from the request body, not from the stored script.
            global::Dorlavex.Models.Hangfire.SyncScript.QueueSyncScriptPreview(this.AppContext, id, model.Sql);

            //Return the syncscript so it appears in list
            //Don't even bother returning the job Guid as the user realistically isn't going to be able to cancel the preview
            //besides they will have a bunch of failed previews left
            return this.SyncScripts.GetByID(id);
        }

        // PUT api/sync-scripts/5/promote
        [HttpPut]
        [Route("{id}/promote")]
        public void Promote(int id)
        {
            this.SyncScripts.PromoteInSequence(id);
        }

        // PUT api/sync-scripts/5
        [HttpPut]
        [Route("{id}")]
        public SyncScript Put(int id, [FromBody] ApiSyncScript updatedSyncScript)
        {
            //NOTE: It is possible to get the SQL History view to reference the current SQL, but doing so requires the front-end to perform aysnchronous calls and detect when
            //all components are loaded / updated before rendering various information - which as you can imagine, is a bit of a pain.
            //since this version of the Sync Script SQL is different, we use the opportunity to also save the previous SQL as a history item.
            updatedSyncScript.ID = id;

            // Read before anything changes, so history gets the old SQL and the IsEnabled
            // comparison below sees the old value.
            var existingSyncScript = this.SyncScripts.GetByID(id);

            var principal = this.SessionPrincipalProvider.FindSessionPrincipal();
            var actorIdentification = principal?.Name;

            // History is written before UpdateWithValidateSourceFromSolution, with the comment
            // taken from the body instead of being stored on the script.
            this.SyncScriptHistoryContext.CreateFromSyncScriptUpdate(updatedSyncScript, existingSyncScript, updatedSyncScript.Comment, actorIdentification);
            this.SyncScripts.UpdateWithValidateSourceFromSolution(updatedSyncScript);

            Logger.Info(
                "User {username} has updated PostSync Script {script.id} for {organisation.guid} with subdomain {subdomain}",
                this.AppContext.Username, updatedSyncScript.ID, this.AppContext.Organisation.ID,
                this.AppContext.Organisation.Subdomain.GetValueOrDefault(null));
            // An extra log line is written only when the enabled flag actually changed.
            if (existingSyncScript.IsEnabled != updatedSyncScript.IsEnabled)
            {
                Logger.Info("User {username} has changed the enable status of script {script.id} to {enabled}",
                    this.AppContext.Username, updatedSyncScript.ID, updatedSyncScript.IsEnabled);
            }


            return this.SyncScripts.GetByID(updatedSyncScript.ID);
        }

        // PUT api/sync-scripts/x/sync-script-histories/3
        [HttpPut]
        [Route("{id}/sync-script-histories/{historyID}")]
        public SyncScript Put(int id, int historyID, [FromBody] RevertBody revertBody)
        {
            // A revert copies the current script and swaps in only the history entry's SQL. It
            // then takes the same history-then-update path as the plain Put.
            var syncScript = this.SyncScripts.GetByID(id);

            var syncScriptHistory = this.SyncScriptHistoryContext.GetByID(historyID);
            var syncScriptHistorySQL = syncScriptHistory.SQL;

            // A plain SyncScript carries no Comment, so the revert's comment comes from
            // revertBody.
            SyncScript updatedSyncScript = new SyncScript();
            updatedSyncScript.CopyProperties(syncScript);
            updatedSyncScript.SQL = syncScriptHistorySQL;

            var principal = this.SessionPrincipalProvider.FindSessionPrincipal();
            var actorIdentification = principal?.Name;

            this.SyncScriptHistoryContext.CreateFromSyncScriptUpdate(updatedSyncScript, syncScript, revertBody.Comment, actorIdentification);
            this.SyncScripts.UpdateWithValidateSourceFromSolution(updatedSyncScript);

            return this.SyncScripts.GetByID(updatedSyncScript.ID);
        }

        private ApiSyncScript ContextToApi(SyncScript syncScript, ApiSyncScriptRequest request)
        {
            var apiSyncScript = new ApiSyncScript();

            apiSyncScript.CopyProperties(syncScript);

            // Adds one Sources.GetByID call per script, and only when the request asks for it.
            if (request.IncludeSyncSourceName)
            {
                apiSyncScript.SyncSourceName = this.AppContext.Master.Sources.GetByID(syncScript.SourceID).Name;
            }

            return apiSyncScript;
        }

        public class ApiSyncScriptRequest : PageRequest
        {
            public bool IncludeSyncSourceName { get; set; } = false;
        }

        public class ApiSyncScript : SyncScript
        {
            public string SyncSourceName { get; set; }

            /// <summary>
            /// Used only as the history comment on create and update.
            /// </summary>
            public string Comment { get; set; }

            /// <summary>
            /// Json.NET emits SyncSourceName only when it is not blank, so lists fetched without
            /// IncludeSyncSourceName omit it.
            /// </summary>
            public bool ShouldSerializeSyncSourceName()
            {
                return !string.IsNullOrWhiteSpace(SyncSourceName);
            }
        }

        public class RevertBody
        {
            public string Comment { get; set; }
        }

        public class SyncScriptPreviewModel
        {
            public string Sql { get; set; }
        }
    }
}
