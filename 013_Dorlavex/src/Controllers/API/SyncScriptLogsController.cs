/*
 * Serves the log entries of sync scripts over HTTP through AppContext.Master.SyncScriptLogs:
 * removing a script's logs, paging through them, and fetching one by ID. Paged results pass
 * through ContextToApi. Unless the request asks for full output, ContextToApi shortens Output to
 * 100 characters and flags the shortened rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

using Shared.Extensions;
using Shared.Helpers;

using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/sync-script-logs")]
    public class SyncScriptLogsController : BaseApiController
    {
        // DELETE api/sync-scripts/5/sync-script-logs
        [HttpDelete]
        [Route("~/api/sync-scripts/{scriptID}/sync-script-logs")]
        public void Delete(int scriptID)
        {
            AppContext.Master.SyncScriptLogs.DeleteAllForSyncScript(scriptID);
        }

        // GET api/sync-scripts/5/sync-script-logs
        [HttpGet]
        [Route("~/api/sync-scripts/{scriptID}/sync-script-logs")]
        public IEnumerable<ApiSyncScriptLog> GetAllForScript(int scriptID, [FromUri] ApiSyncScriptLogRequest request)
        {
            var response = AppContext.Master.SyncScriptLogs.GetAllForScript(request, scriptID);

            // The total count goes to the response headers, while the body holds only the mapped
            // Results.
            AddEnumerableHeaders(response.TotalCount);

            // Select is lazy, so ContextToApi runs as the response is enumerated for
            // serialisation.
            return response.Results.Select(l => ContextToApi(l, request));
        }

        // GET api/sync-script-logs/5
        [HttpGet]
        [Route("{id}")]
        public SyncScriptLog GetByID(int id)
        {
            // Returns the stored model unchanged, so Output is never shortened on this route.
            return AppContext.Master.SyncScriptLogs.GetByID(id);
        }

        private ApiSyncScriptLog ContextToApi(SyncScriptLog syncScriptLog, ApiSyncScriptLogRequest request)
        {
            var apiSyncScriptLog = new ApiSyncScriptLog();

            // Fills the derived type from the stored log before any truncation, so the returned
            // object is a copy and the stored log is left as it was.
            apiSyncScriptLog.CopyProperties(syncScriptLog);

            //If not include full output and output length is greater than 100
            if (!request.IncludeFullOutput && apiSyncScriptLog.Output.Length > 100)
            {
                // Output of exactly 100 characters is left as is; only 101 or more triggers
                // truncation and the flag.
                apiSyncScriptLog.Output = apiSyncScriptLog.Output.Truncate(100);
                apiSyncScriptLog.OutputIsTruncated = true;
            }
            return apiSyncScriptLog;
        }

        public class ApiSyncScriptLogRequest : PageRequest
        {
            public bool IncludeFullOutput { get; set; } = false;
        }

        public class ApiSyncScriptLog : SyncScriptLog
        {
            public bool OutputIsTruncated { get; set; } = false;

            /// <summary>
            /// Json.NET's ShouldSerialize convention emits OutputIsTruncated only when it is true,
            /// so untruncated rows omit the field.
            /// </summary>
            public bool ShouldSerializeOutputIsTruncated()
            {
                return this.OutputIsTruncated;
            }
        }
    }
}
