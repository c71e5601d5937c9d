/*
 * Exposes post-sync actions over HTTP as a thin Web API layer: each action forwards its route and
 * body values to one of three injected services and returns that service's result unchanged.
 * Listing, fetching, editing, ordering, history, reverting, logs and query plans go to
 * IPostSyncActionService. Script and view previews and staging runs go to
 * IPostSyncActionPreviewService, and column resolution goes to IViewColumnResolver. Most
 * state-changing calls also pass the current ASP.NET session ID, so they depend on a session being
 * present for the request. Paged reads return only the page's results in the body.
 */
using Dorlavex.Master;
using Dorlavex.Master.Helpers.QueryPlan;
using Dorlavex.Master.PostSyncActions;
using Dorlavex.Master.PostSyncActions.CreateOrUpdate;
using Dorlavex.Master.PostSyncActions.Logs;
using Dorlavex.Master.PostSyncActions.Read;
using Dorlavex.Master.PostSyncActions.Revert;
using Dorlavex.Master.PostSyncActions.PostSyncActionHistories;
using Dorlavex.Models;
using Dorlavex.Models.Swagger;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Shared;
using Shared.Helpers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Web;
using System.Web.Http;
using Swashbuckle.Swagger.Annotations;

namespace Dorlavex.Controllers.API
{
    /// <summary>
    /// Every route below nests under a source ID unless its template starts with "~/", which
    /// replaces this prefix entirely and leaves the action with no sourceId route value.
    /// </summary>
    [RoutePrefix("api/sources/{sourceId}/post-sync-actions")]
    [SwaggerDocumentationVersion(SwaggerApiVersion.Internal)]
    [SwaggerResponse(HttpStatusCode.Unauthorized)]
    public class PostSyncActionsController : JsonApiController
    {
        /// <summary>
        /// Handles the stored post-sync actions themselves: their reads, writes, ordering, history,
        /// logs and query plans.
        /// </summary>
        private readonly IPostSyncActionService _postSyncActionService;
        /// <summary>
        /// Handles the preview work: starting and cancelling script previews, reading their
        /// results, view previews and running staging actions.
        /// </summary>
        private readonly IPostSyncActionPreviewService _postSyncActionPreviewService;
        /// <summary>
        /// Used only by ResolveColumns, the one action that has no action or source in its route.
        /// </summary>
        private readonly IViewColumnResolver _viewColumnResolver;

        /// <summary>
        /// The dependencies are supplied by the Web API's dependency resolver and stored without
        /// checks, so a null argument only fails later, when an action uses that field.
        /// </summary>
        public PostSyncActionsController
        (
            IPostSyncActionService postSyncActionService,
            IPostSyncActionPreviewService postSyncActionPreviewService,
            IViewColumnResolver viewColumnResolver
        )
        {
            _postSyncActionService = postSyncActionService;
            _postSyncActionPreviewService = postSyncActionPreviewService;
            _viewColumnResolver = viewColumnResolver;
        }

        [HttpGet]
        [Route("")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The post-sync actions have been fetched.", typeof(PageResponse<Dorlavex.Master.PostSyncActions.Read.PostSyncActionSummary>))]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Get a paged sequence of post-sync actions by source ID.")]
        public IEnumerable<PostSyncActionSummary> GetCollectionPage(int sourceID, [FromUri] PageRequest pageRequest)
        {
            // The route's source ID and the query-string paging values are passed through
            // unchanged, so any range checks on the page request belong to the service.
            var response = _postSyncActionService.GetCollectionPage(sourceID, pageRequest);

            // Only Results goes into the body; any paging data beyond the items is left to
            // WithEnumerableResponseHeaders.
            return response.WithEnumerableResponseHeaders().Results;
        }

        /// <summary>
        /// The "~/" route puts this listing outside the per-source prefix, so it spans every source
        /// and takes no paging parameters.
        /// </summary>
        [HttpGet]
        [Route("~/api/post-sync-actions")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The post-sync actions have been fetched.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Gets all the post-sync actions")]

        public IEnumerable<PostSyncActionDtoWithSourceDetails> GetAll()
        {
            return _postSyncActionService.GetAll();
        }

        /// <summary>
        /// Bulk delete on the bare prefix: the IDs come from repeated query-string values, and a
        /// void return gives a 204 response.
        /// </summary>
        [HttpDelete]
        [Route("")]
        [SwaggerResponse(HttpStatusCode.NoContent, "The post-sync actions were deleted.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Delete multiple post-sync actions for a given source")]
        public void Delete(int sourceId, [FromUri] List<int> actionIds)
        {
            // Passing the session ID lets the service link the deletion to the caller's session.
            _postSyncActionService.Delete(sourceId, actionIds, HttpContext.Current.Session.SessionID);
        }

        /// <summary>
        /// Demote and Promote are each a PUT with no body, and they change only the action's
        /// position relative to others of the same source.
        /// </summary>
        [HttpPut]
        [Route("{actionId}/demote")]
        [SwaggerResponse(HttpStatusCode.NoContent, "The post-sync action was demoted.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Demotes a post-sync action for a given source")]
        public void Demote(int sourceId, int actionId)
        {
            // The service receives just the two IDs and the session, so it alone decides how
            // positions move and what happens at the end of the order.
            _postSyncActionService.Demote(sourceId, actionId, HttpContext.Current.Session.SessionID);
        }

        [HttpPut]
        [Route("{actionId}/promote")]
        [SwaggerResponse(HttpStatusCode.NoContent, "The post-sync action was promoted.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Promotes a post-sync action for a given source")]
        public void Promote(int sourceId, int actionId)
        {
            _postSyncActionService.Promote(sourceId, actionId, HttpContext.Current.Session.SessionID);
        }

        /// <summary>
        /// The body binds to the same request type that Update uses, and the created action comes
        /// back as a PostSyncActionDto.
        /// </summary>
        [HttpPost]
        [Route("")]
        [SwaggerConsumes("application/json")]
        [SwaggerResponse(HttpStatusCode.Created, "A new post-sync action was created.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [Description("Create a new post-sync action.")]
        public PostSyncActionDto Create(int sourceId, [FromBody] PostSyncActionCreateOrUpdateRequest dto)
        {
            // The source comes only from the route, so the new action belongs to that source
            // whatever the body contains.
            return _postSyncActionService.Create(sourceId, dto, HttpContext.Current.Session.SessionID);
        }

        /// <summary>
        /// Both IDs are passed to the service, which can use them to check that the action belongs
        /// to the given source.
        /// </summary>
        [HttpGet]
        [Route("{actionId}")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The post-sync action has been fetched.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Get a single post-sync action by source ID and action ID.")]
        public PostSyncActionDto Get(int sourceId, int actionId)
        {
            return _postSyncActionService.Get(sourceId, actionId);
        }

        /// <summary>
        /// Update is a full PUT with the same request type as Create, and it returns the action as
        /// the service saved it.
        /// </summary>
        [HttpPut]
        [Route("{actionId}")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The post-sync action has been edited.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Edit a single post-sync action by source ID and action ID.")]
        public PostSyncActionDto Update(int sourceId, int actionId, [FromBody] PostSyncActionCreateOrUpdateRequest dto)
        {
            return _postSyncActionService.Update(sourceId, actionId, dto, HttpContext.Current.Session.SessionID);
        }

        /// <summary>
        /// Single delete differs from the bulk delete above only in taking one ID from the route
        /// instead of a list from the query string.
        /// </summary>
        [HttpDelete]
        [Route("{actionId}")]
        [SwaggerResponse(HttpStatusCode.NoContent, "The post-sync action was deleted.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Delete a single post-sync action by source ID and action ID.")]
        public void Delete(int sourceId, int actionId)
        {
            _postSyncActionService.Delete(sourceId, actionId, HttpContext.Current.Session.SessionID);
        }

        /// <summary>
        /// The singular "~/api/post-sync-action" route is separate from the plural listing and
        /// needs no source ID, because the action is found by names instead.
        /// </summary>
        [HttpGet]
        [Route("~/api/post-sync-action")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The post-sync action has been fetched.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Get a single post-sync action by its staging source and item names.")]
        public PostSyncActionDto GetPostSyncActionFromStagingItem([FromUri] string targetSourceName, [FromUri] string targetItemName)
        {
            // Both names come from the query string and go to the service as they are, so a
            // missing parameter arrives as null.
            return _postSyncActionService.GetPostSyncActionFromStagingItem(targetSourceName, targetItemName);
        }

        /// <summary>
        /// The history ID in the route picks the version to restore, and the body carries any
        /// further revert options.
        /// </summary>
        [HttpPut]
        [Route("{actionId}/history/{historyId}")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The post-sync action has been reverted.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Reverts a post-sync action to a given version.")]
        public PostSyncActionDto Revert(int sourceId, int actionId, int historyId, [FromBody] PostSyncActionRevertRequest dto)
        {
            // The service returns the action after the revert, so the caller gets its new state
            // without a second request.
            return _postSyncActionService.Revert(sourceId, actionId, historyId, dto, HttpContext.Current.Session.SessionID);
        }

        /// <summary>
        /// Paged like GetCollectionPage: the service builds the page, and only its results go into
        /// the body.
        /// </summary>
        [HttpGet]
        [Route("{actionId}/history")]
        [SwaggerConsumes("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The post-sync action histories have been fetched.", typeof(IEnumerable<PostSyncActionLogDto>))]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Get a paged sequence of histories for post sync action")]
        public IEnumerable<PostSyncActionHistoryDto> GetHistoriesForAction(int sourceId, int actionId, [FromUri] PageRequest pageRequest)
        {
            var response = _postSyncActionService.GetHistoriesForAction(sourceId, actionId, pageRequest);

            // Paging data beyond the results travels through WithEnumerableResponseHeaders, as it
            // does for the other paged lists.
            return response.WithEnumerableResponseHeaders().Results;
        }

        /// <summary>
        /// GET and DELETE share this route and tell reads from purges by HTTP method alone.
        /// </summary>
        [HttpGet]
        [Route("{actionId}/sync-script-logs")]
        [SwaggerConsumes("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The post-sync action logs have been fetched.", typeof(IEnumerable<PostSyncActionLogDto>))]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Get a paged sequence of logs for post sync action")]
        public IEnumerable<PostSyncActionLogDto> GetLogsForAction(int sourceId, int actionId, [FromUri] PageRequest pageRequest)
        {
            var response = _postSyncActionService.GetLogsForAction(sourceId, actionId, pageRequest);

            return response.WithEnumerableResponseHeaders().Results;
        }

        /// <summary>
        /// Unlike the other state-changing actions, this purge passes no session ID to the service.
        /// </summary>
        [HttpDelete]
        [Route("{actionId}/sync-script-logs")]
        [SwaggerResponse(HttpStatusCode.NoContent, "The post-sync action logs were deleted.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Delete all logs for a post sync action")]
        public void DeleteLogsForAction(int sourceId, int actionId)
        {
            _postSyncActionService.DeleteLogsForAction(sourceId, actionId);
        }

        /// <summary>
        /// Starting a preview and reading its output are separate calls: this POST only begins it,
        /// and GetScriptResults reads the results later.
        /// </summary>
        [HttpPost]
        [Route("{actionId}/script-preview")]
        [SwaggerConsumes("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The request to preview the post-sync script results has been posted.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Begins previewing a post-sync script's results.")]
        public PostSyncActionDto PostScriptPreview(int sourceId, int actionId, [FromBody] PostSyncActionPreviewRequest dto)
        {
            // The preview is started first so that the Get below reads the action after any state
            // change the start made.
            _postSyncActionPreviewService.PostScriptPreview(sourceId, actionId, dto, HttpContext.Current.Session.SessionID);

            // The action is read back from the main service rather than from the preview service,
            // so the response has the same form as a plain Get.
            return _postSyncActionService.Get(sourceId, actionId);
        }

        /// <summary>
        /// Cancelling takes no body and passes the session ID, like starting a preview does.
        /// </summary>
        [HttpPost]
        [Route("{actionId}/cancel-script-preview")]
        [SwaggerResponse(HttpStatusCode.NoContent, "Post-sync script preview canceled.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Cancels a post-sync script preview.")]
        public void CancelScriptPreview(int sourceId, int actionId)
        {
            _postSyncActionPreviewService.CancelScriptPreview(sourceId, actionId, HttpContext.Current.Session.SessionID);
        }

        /// <summary>
        /// Query-string table options shape the result set that the preview service returns.
        /// </summary>
        [HttpGet]
        [Route("{actionId}/script-preview-results")]
        [SwaggerResponse(HttpStatusCode.OK, "The post-sync script preview results have been fetched.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Gets the results of a post-sync script preview.")]
        [PascalCasing]
        public TableResult GetScriptResults(int sourceId, int actionId, [FromUri] TableRequest request)
        {
            return _postSyncActionPreviewService.GetScriptResults(sourceId, actionId, request);
        }

        /// <summary>
        /// A view preview starts with this POST, and its remaining pages are fetched through
        /// GetViewPreview.
        /// </summary>
        [HttpPost]
        [Route("{actionId}/view-preview")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The staging post-sync action preview results have been fetched.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Gets the results of a staging post-sync action preview.")]
        [PascalCasing]
        public PostSyncActionPostViewPreviewResponse PostViewPreview(int sourceId, int actionId, [FromBody] PostSyncActionPreviewRequest request, [FromUri] int? top = null)
        {
            // The optional top comes from the query string and is passed as null when it is left
            // out, so any default limit is the service's choice.
            return _postSyncActionPreviewService.PostViewPreview(sourceId, actionId, request, top);
        }

        /// <summary>
        /// The preview ID is a string route segment, and together with the page request it selects
        /// which slice of an earlier view preview to return.
        /// </summary>
        [HttpGet]
        [Route("{actionId}/view-preview/{previewId}")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The page of staging post-sync action preview results have been fetched.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Gets the remaining pages of results of a staging post-sync action preview.")]
        [PascalCasing]
        public TableResult GetViewPreview(int sourceId, int actionId, string previewId, [FromUri] PageRequest pageRequest)
        {
            // Both source and action IDs are passed along with the preview ID, so the service can
            // check that the preview belongs to that action.
            return _postSyncActionPreviewService.GetViewPreview(sourceId, actionId, previewId, pageRequest);
        }

        /// <summary>
        /// The plan is only estimated, and this GET only asks the main service for it.
        /// </summary>
        [HttpGet]
        [Route("{actionId}/query-plan/estimated")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The estimated query plan for the action.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Gets an estimated query plan for a staging post sync action.")]
        public IQueryPlan GenerateQueryPlan(int sourceId, int actionId)
        {
            // The method name differs from the service call it makes, but it simply returns the
            // service's IQueryPlan unchanged.
            return _postSyncActionService.GetEstimatedQueryPlan(sourceId, actionId);
        }

        /// <summary>
        /// Despite sitting beside the previews, this POST runs the staging action for real,
        /// including the sync its description mentions, and returns 204.
        /// </summary>
        [HttpPost]
        [Route("{actionId}/run-staging-action")]
        [SwaggerResponse(HttpStatusCode.NoContent, "Post-sync action run.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Runs a staging post-sync action, including syncing it to the staging source.")]
        public void RunStagingAction(int sourceId, int actionId)
        {
            // The run goes through the preview service with the session ID, like the other preview
            // operations.
            _postSyncActionPreviewService.RunStagingAction(sourceId, actionId, HttpContext.Current.Session.SessionID);
        }

        /// <summary>
        /// Column resolution has no source or action in its route and needs only the SQL request
        /// body.
        /// </summary>
        [HttpPost]
        [Route("~/api/post-sync-actions/resolve-columns")]
        [SwaggerProduces("application/json")]
        [SwaggerResponse(HttpStatusCode.OK, "The columns for the given SQL have been resolved.", null)]
        [SwaggerResponse(HttpStatusCode.BadRequest)]
        [SwaggerResponse(HttpStatusCode.Unauthorized)]
        [SwaggerResponse(HttpStatusCode.Forbidden)]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        [Description("Gets column data for the given SQL")]
        [PascalCasing]
        public ResolveColumnsResponse ResolveColumns([FromBody] PostSyncActionPreviewRequest request)
        {
            // The request type is the one previews use, so a body sent to a preview endpoint can
            // also be sent here to get its columns.
            return _viewColumnResolver.ResolveColumns(request);
        }
    }
}
