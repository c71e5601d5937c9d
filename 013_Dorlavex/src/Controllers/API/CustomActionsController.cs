/*
 * Exposes custom actions over HTTP under api/custom-actions, and most requests go straight to
 * AppContext.Master.CustomActions for listing, cloning, deleting, scheduling, sharing and editing.
 * Edits by PATCH, PUT and the history revert each write a history record through the injected
 * history context before the update is saved, pairing the changed entity with its earlier state
 * and a comment. Running and cancelling go through a CustomActionService built per call. Job
 * details are shaped by ContextToJobDetails, which can trim an in-progress message to the part a
 * poller has not yet seen. Shared users arrive as global identifiers and are resolved to integer
 * IDs before being stored.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Http;
using System.ComponentModel.DataAnnotations;
using Dorlavex.Jobs.CustomActions;
using Dorlavex.Master.Contexts.Histories;
using Dorlavex.Master.Models;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Models;
using Dorlavex.Identity;
using Dorlavex.MultiLingual.LanguageResources;
using Microsoft.AspNet.OData;
using Dorlavex.Master.Loggers.CustomActions;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/custom-actions")]
    public class CustomActionsController : BaseApiController
    {
        /// <summary>
        /// Both dependencies are injected: the history context records edits, and the lookup turns
        /// stored user IDs into global identifiers for GetSharedUsers.
        /// </summary>
        public CustomActionsController(ICustomActionHistoryContext customActionHistoryContext, IGlobalIdentifierLookup globalIdentifierLookup)
        {
            CustomActionHistoryContext = customActionHistoryContext;
            GlobalIdentifierLookup = globalIdentifierLookup;
        }

        private ICustomActionHistoryContext CustomActionHistoryContext { get; }
        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        [HttpPost]
        [Route("{id}/cancel")]
        public void CancelRunningCode(int id)
        {
            // A new service is created for each call, and the id names the custom action whose
            // running job is cancelled.
            CreateCustomActionService().CancelRunningJob(id);
        }

        [HttpPost]
        [Route("{id}/clone")]
        public CustomAction Clone(int id, CloneValues values)
        {
            // Clones under the requested name and copies shared users only when IncludeUsers is
            // true; Name is marked required on CloneValues.
            return AppContext.Master.CustomActions.Clone(id, values.Name, values.IncludeUsers);
        }

        [HttpDelete]
        [Route("{id}")]
        public void Delete(int id)
        {
            AppContext.Master.CustomActions.Delete(id);
        }

        [HttpDelete]
        [Route("")]
        public void Delete([FromUri] List<int> ids)
        {
            // Removes every ID bound from the query string in one call, alongside the single-ID
            // overload above.
            AppContext.Master.CustomActions.Delete(ids);
        }

        [HttpGet]
        [Route("")]
        public IEnumerable<JsCustomActionSummary> Get([FromUri] ApiCustomActionRequest request)
        {
            // Because this method is an iterator, this check, the query and the paging headers run
            // only once the caller starts enumerating. A missing query string binds to null, so a
            // default request is used instead.
            if (request == null)
                request = new ApiCustomActionRequest();

            //Special fix for this being a bad name
            if (request.SortColumn != null && request.SortColumn.ToLower() == "solutionname")
                request.SortColumn = "solution.name";

            // By this point a sort column of solutionname in any casing, such as SolutionName, has
            // been rewritten to solution.name. TotalCount goes into the response headers, while
            // only Results is streamed out.
            var customActions = AppContext.Master.CustomActions.GetAll(request, request.Search, request.Type);
            AddEnumerableHeaders(customActions.TotalCount);

            foreach (var customAction in customActions.Results)
            {
                // Each summary with a SolutionID triggers its own solution lookup to fill in the
                // name; without one, both the solution name and ID are null.
                yield return new JsCustomActionSummary(customAction.ID,
                    customAction.Type,
                    customAction.Name,
                    Schedule.FromJson(customAction.ScheduleJSON),
                    customAction.NextRun,
                    customAction.Description,
                    customAction.Group,
                    customAction.SolutionID.HasValue ? AppContext.Master.Solutions.GetByID(customAction.SolutionID.Value).Name : null,
                    customAction.SolutionID,
                    customAction.TriggeredBy
                );
            }
        }

        [HttpGet]
        [Route("{id}")]
        public JsCustomActionJobDetails GetJobDetails(int id, int jobMessageOffset = 0)
        {
            // jobMessageOffset lets a caller fetch only the part of a running job's message after
            // what it has already read; see ContextToJobDetails.
            return ContextToJobDetails(AppContext.Master.CustomActions.GetSummaryByID(id), jobMessageOffset);
        }

        [HttpGet]
        [Route("{id}/results")]
        public GridResponse GetResults(int id, string jobID, [FromUri] GridRequest request)
        {
            // jobID picks which execution's results are returned, shaped by the grid request.
            return AppContext.Master.CustomActions.GetExecutionResults(id, jobID, request);
        }

        [HttpGet]
        [Route("{integrationID}/schedule")]
        public Schedule GetSchedule(int integrationID)
        {
            // The schedule is stored as JSON on the summary and parsed on each read.
            return Schedule.FromJson(AppContext.Master.CustomActions.GetSummaryByID(integrationID).ScheduleJSON);
        }
        /// <summary>
        /// Response shape that pairs one action's schedule with the trigger of every custom action.
        /// </summary>
        public struct ScheduleWithTriggerDataDto
        {
            public Schedule Schedule { get; set; }
            public IEnumerable<MiniCustomAction> AllCustomActions { get; set; }
        }

        public struct MiniCustomAction
        {
            public int Id { get; set; }
            public string Title { get; set; }
            /// <summary>
            /// Null when that action's parsed schedule is null.
            /// </summary>
            public int? Trigger { get; set; }
        }
        
        [HttpGet]
        [Route("{integrationID}/schedule-with-trigger-data")]
        public ScheduleWithTriggerDataDto GetScheduleWithTriggerData(int integrationID)
        {
            // Select is lazy, so the per-action schedule reads happen when the response is
            // enumerated, and each one reloads that action's summary.
            return new ScheduleWithTriggerDataDto
            {
                Schedule = GetSchedule(integrationID),
                AllCustomActions = AppContext.Master.CustomActions.GetAll().Select(customAction => new MiniCustomAction()
                {
                    Id = customAction.ID,
                    Title = customAction.Name,
                    Trigger = GetSchedule(customAction.ID)?.Trigger
                })
            };
        }

        [HttpGet]
        [Route("{integrationID}/users")]
        public IEnumerable<GlobalIdentifier> GetSharedUsers(int integrationID)
        {
            // Stored integer user IDs are mapped to global identifiers through the injected
            // lookup.
            return AppContext.Master.CustomActions.GetUserIDs(integrationID).ToGlobalIds<UserId>(GlobalIdentifierLookup);
        }

        [HttpPatch]
        [Route("{id}")]
        public CustomAction Patch(int id, Delta<CustomAction> delta)
        {
            #region Force use of the ICustomActionHistoryContext methods

            // The first load is the before-state given to the history record; the second is the
            // object the delta is applied to.
            var oldCustomAction = AppContext.Master.CustomActions.GetByID(id);
            var updatedCustomAction = AppContext.Master.CustomActions.GetByID(id);

            delta.Patch(updatedCustomAction); //this just updates the single property
            updatedCustomAction.ID = id;      //replace the ID incase the delta has it

            // History is written before the update is saved, with a fixed language resource as its
            // comment because a delta carries none.
            CustomActionHistoryContext.CreateFromCustomActionUpdate(updatedCustomAction, oldCustomAction, Language.ThisCustomActionHistoryWasMadeByAPatchDelta);
            AppContext.Master.CustomActions.Update(updatedCustomAction);

            #endregion

            // Reloads so the response shows what was stored rather than the patched object.
            return AppContext.Master.CustomActions.GetByID(id);
        }

        [HttpPost]
        [Route("")]
        public CustomAction Post(ApiCustomAction model)
        {
            // The reload below reads the action back by model.ID after Create, and the history
            // entry takes the comment sent with the model.
            AppContext.Master.CustomActions.Create(model);

            CustomActionHistoryContext.CreateFromCustomAction(model, model.Comment);

            return AppContext.Master.CustomActions.GetByID(model.ID);
        }

        [HttpPut]
        [Route("{id}")]
        public CustomAction Put(int id, [FromBody] ApiCustomAction integration)
        {
            // The route ID overrides any ID in the body before the old state is loaded for
            // comparison.
            integration.ID = id;
            var oldIntegration = AppContext.Master.CustomActions.GetByID(id);
            
            // The history record is created before the update, while the stored action still holds
            // the old values.
            CustomActionHistoryContext.CreateFromCustomActionUpdate(integration, oldIntegration, integration.Comment);

            AppContext.Master.CustomActions.Update(integration);

            return AppContext.Master.CustomActions.GetByID(id);
        }

        [HttpPut]
        [Route("{id}/custom-action-histories/{historyID}")]
        public CustomAction Put(int id, int historyID, [FromBody] RevertBody revertBody)
        {
            // A revert restores only the code from the chosen history entry; every other property
            // keeps its current value.
            var customAction = AppContext.Master.CustomActions.GetByID(id);
            var code = CustomActionHistoryContext.GetByID(historyID).Code;

            // A new object receives the current properties, so the loaded action stays unchanged
            // as the before-state for the history record.
            var updatedCustomAction = new CustomAction();
            updatedCustomAction.CopyProperties(customAction);

            updatedCustomAction.Code = code;

            CustomActionHistoryContext.CreateFromCustomActionUpdate(updatedCustomAction, customAction, revertBody.Comment);
            AppContext.Master.CustomActions.Update(updatedCustomAction);

            return AppContext.Master.CustomActions.GetByID(updatedCustomAction.ID);
        }

        [HttpPut]
        [Route("{integrationID}/schedule")]
        public Schedule PutSchedule(int integrationID, Schedule schedule)
        {
            // Update schedule
            AppContext.Master.CustomActions.UpdateSchedule(integrationID, schedule);
            // Reads the stored JSON back, so the caller gets the schedule as persisted.
            return Schedule.FromJson(AppContext.Master.CustomActions.GetSummaryByID(integrationID).ScheduleJSON);
        }
        
        [HttpPut]
        [Route("{integrationID}/users")]
        public void PutSharedUsers(int integrationID, [FromBody] IEnumerable<GlobalIdentifier> userIDs)
        {
            // IDs are resolved before the existing sharing is cleared, so a lookup that throws
            // leaves the current users in place. Sharing is replaced rather than merged: all users
            // are removed and then the given list is added.
            var userIDsAsInts = LookupUserIds(userIDs);
            AppContext.Master.CustomActions.RemoveAllSharedUsers(integrationID);

            AppContext.Master.CustomActions.AddUsers(integrationID, userIDsAsInts);
        }

        [HttpPost]
        [Route("{id}/run")]
        public JsCustomActionJobDetails RunCode(int id)
        {
            // The start is logged with a Manual trigger before the job is queued, and the summary
            // is read only after queueing.
            AppContext.Master.CustomActions.LogStart(id, CustomActionTrigger.Manual);
            CreateCustomActionService().EnqueueRunCodeManually(id);
            var integration = AppContext.Master.CustomActions.GetSummaryByID(id);
            return ContextToJobDetails(integration);
        }

        private JsCustomActionJobDetails ContextToJobDetails(CustomActionSummary integration, int jobMessageOffset = 0)
        {
            // The full message is returned unless the job is In Progress, the offset is positive
            // and a message exists. For example, message abcdef with offset 4 gives ef, an offset
            // of 6 or more gives an empty string, and offset 0 gives abcdef.
            var jobMessage = integration.JobMessage;

            if (jobMessageOffset > 0 && integration.JobStatus == "In Progress" && !string.IsNullOrEmpty(integration.JobMessage))
            {
                jobMessage = jobMessageOffset < integration.JobMessage.Length ? integration.JobMessage.Substring(jobMessageOffset) : "";
            }

            return new JsCustomActionJobDetails(integration.ID, integration.JobStart, integration.JobID, integration.Type, integration.JobStatus, jobMessage);
        }

        private CustomActionService CreateCustomActionService()
        {
            // Each call builds a new service from the current AppContext; no instance is kept on
            // the controller.
            return CustomActionService.Create(AppContext);
        }

        /// <summary>
        /// Request and response model: Schedule is parsed from ScheduleJSON on each access, and
        /// Comment feeds the history record on create and update.
        /// </summary>
        public class ApiCustomAction : CustomAction
        {
            public Schedule Schedule => Schedule.FromJson(ScheduleJSON);
            public string Comment { get; set; }
            public string SolutionName { get; set; }
        }

        /// <summary>
        /// Paging request extended with a search term and a type filter, both passed to GetAll.
        /// </summary>
        public class ApiCustomActionRequest : PageRequest
        {
            public string Search { get; set; }
            public string Type { get; set; }
        }

        /// <summary>
        /// Body of the revert endpoint; only the history comment is taken from it.
        /// </summary>
        public class RevertBody
        {
            public string Comment { get; set; }
        }

        public class CloneValues
        {
            public bool IncludeUsers { get; set; }

            /// <summary>
            /// Validation fails with the REQUIRED_PROPERTY key when the name is missing.
            /// </summary>
            [Required(ErrorMessage = "REQUIRED_PROPERTY")]
            public string Name { get; set; }
        }

        public class RunCodeModel
        {
            public string Code { get; set; }
        }
    }
}
