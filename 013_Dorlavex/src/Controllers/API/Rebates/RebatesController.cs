/*
 * Serves the rebate REST endpoints: a project's rebates, the children of a parent rebate, and a
 * project's potential parents. Both rebate lists build a PageRequest and go through
 * RebatesQueryResponse. That method rewrites client sort names, runs the filtered query, reports
 * the total count and maps each result through ContextToApi. ContextToApi fills the display fields
 * from four per-controller dictionaries. Each dictionary is filled lazily, one whole project at a
 * time, so a page of rebates from one project costs one helper call per dictionary rather than one
 * per rebate.
 */
using Dorlavex.Loggers;
using Dorlavex.Rebates;
using Dorlavex.Rebates.Models;
using Shared.Extensions;
using Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace Dorlavex.Controllers.API.Rebates
{
    [RoutePrefix("rebates/api/rebates")]
    public class RebatesController : BaseApiController
    {
        /// <summary>
        /// A serialisable rebate with looked-up display fields added. The ShouldSerialize methods
        /// follow the Json.NET convention, so the three nullable flags they cover are left out of
        /// the JSON when unset rather than written as null.
        /// </summary>
        public class ApiRebate : Dorlavex.Rebates.Models.Rebate
        {
            public string BasedOnName { get; set; }
            public int BracketCount { get; set; }
            public bool? HasPostedTransactions { get; set; }
            public bool? HasUnpostedTransactions { get; set; }
            public bool? IsInLastCalculated { get; set; }
            public bool? IsParent { get; set; }
            public string ParentName { get; set; }
            public string PayToName { get; set; }

            public bool ShouldSerializeHasPostedTransactions() => HasPostedTransactions.HasValue;
            public bool ShouldSerializeHasUnpostedTransactions() => HasUnpostedTransactions.HasValue;
            public bool ShouldSerializeIsParent() => IsParent.HasValue;
        }

        /// <summary>
        /// Lookup caches kept for the life of this controller instance; each starts null and is
        /// created on first use by its GetCached method.
        /// </summary>
        private Dictionary<int, int> ProjectIDToDatabaseId { get; set; }
        private Dictionary<int, int> RebateIDToBracketCount { get; set; }
        private Dictionary<int, bool> RebateIDToIsParent { get; set; }
        private Dictionary<int, string> RebateIDToParentName { get; set; }

        /// <summary>
        /// Converts a Rebate from context to API ready.
        /// The model from context is not JSON-serialisable.
        /// </summary>
        /// <param name="rebate">The rebate from context you want to convert to API ready.</param>
        /// <returns>An ApiRebate ready to be serialised to JSON</returns>
        public ApiRebate ContextToApi(Dorlavex.Rebates.Models.Rebate rebate, bool includeIsParent = false, bool includeHasTransactions = false, AppContext appContext = null)
        {
            // A context passed in replaces the controller's own AppContext, and it stays in place
            // for every later call on this instance, including the cache lookups below.
            AppContext = appContext ?? AppContext; //if appcontext is null, use the AppContext that's already in the controller

            var apiRebate = new ApiRebate();
            // The project's database ID keys the entity lookups that produce BasedOnName and
            // PayToName.
            var databaseID = GetCachedDatabaseIdForProject(rebate.ProjectID);
            var payToDimension = rebate.PayToDimension; // the null-check is easier when the variable is set first

            apiRebate.CopyProperties(rebate);

            apiRebate.BasedOnName = AppContext.Rebates.Cube.GetCachedEntityValue(databaseID, rebate.BasedOnDimension, rebate.BasedOnCode);
            apiRebate.BracketCount = GetCachedBracketCountForRebate(rebate);
            // These are two extra calls per rebate, made only on request; otherwise both flags
            // stay null and ShouldSerialize leaves them out of the JSON.
            if (includeHasTransactions)
            {
                apiRebate.HasPostedTransactions = AppContext.Rebates.Rebate.RebateHasPostedTransactions(apiRebate.ID);
                apiRebate.HasUnpostedTransactions = AppContext.Rebates.Rebate.RebateHasUnpostedTransactions(apiRebate.ID);
            }
            if (!string.IsNullOrEmpty(payToDimension))
            {
                apiRebate.PayToName = AppContext.Rebates.Cube.GetCachedEntityValue(databaseID, payToDimension, rebate.PayToCode);
            }
            // Null for rebates without a parent; see GetCachedParentName.
            apiRebate.ParentName = GetCachedParentName(rebate);
            if (!string.IsNullOrEmpty(rebate.PayToDimension))
            {
                apiRebate.PayToName = AppContext.Rebates.Cube.GetCachedEntityValue(databaseID, rebate.PayToDimension, rebate.PayToCode);
            }

            if (includeIsParent)
            {
                // IsParent stays null unless requested, so ShouldSerializeIsParent omits it from
                // the JSON.
                apiRebate.IsParent = GetCachedIsParentForRebate(rebate);
            }

            return apiRebate;
        }

        /// <summary>
        /// Gets all the child rebates for a parent rebate. Use this for the detail grid in treegrid.
        /// </summary>
        /// <param name="parentID">The ID of the parent rebate to filter the rebates by</param>
        /// <returns>Any rebates in the project that have the provided parent rebate ID as their parent ID</returns>
        [HttpGet, Route("~/rebates/api/rebates/{parentID}/children")]
        public IEnumerable<ApiRebate> GetAllForParent(int parentID,
                                                      ActiveView? view = null,
                                                      int groupID = 0,
                                                      string type = null,
                                                      string search = null,
                                                      string sortColumn = null,
                                                      bool sortDescending = false,
                                                      int skip = 0,
                                                      int take = 0)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);

            var request = new PageRequest { SortColumn = sortColumn, SortDescending = sortDescending, Skip = skip, Take = take };
            // Passes null for projectID and the route's parentID as the filter. A missing view
            // becomes the enum's default value, and includeIsParent is left false, so child rows
            // carry no IsParent flag.
            return RebatesQueryResponse(null, view.GetValueOrDefault(), groupID, type, search, parentID, request);
        }

        /// <summary>
        /// Gets all rebates for a project. Use this in conjunction with skip and take parameters for paginated gridview
        /// </summary>
        /// <param name="projectID">The ID of the project to get the rebates for.</param>
        /// <returns>All of the rebates that are contained within the project</returns>
        [HttpGet, Route("~/rebates/api/projects/{projectID}/rebates")]
        public IEnumerable<ApiRebate> GetAllForProject(int projectID,
                                                       ActiveView? view = null,
                                                       int groupID = 0,
                                                       string type = null,
                                                       string search = null,
                                                       string sortColumn = null,
                                                       bool sortDescending = false,
                                                       int skip = 0,
                                                       int take = 0,
                                                       int? parentID = null,
                                                       bool includeIsParent = false)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);

            var calculation = AppContext.Rebates.Calculation.GetByProjectID(projectID);

            var request = new PageRequest { SortColumn = sortColumn, SortDescending = sortDescending, Skip = skip, Take = take };
            // ToList is required because the Select in RebatesQueryResponse is deferred. Without
            // it, every enumeration would build fresh ApiRebate objects, and the
            // IsInLastCalculated values set below would be lost before serialisation.
            var rebates = RebatesQueryResponse(projectID, view.GetValueOrDefault(), groupID, type, search, parentID, request, includeIsParent).ToList();
            // This will be null when the project hasn't been calculated
            if (calculation != null)
            {
                var idsForLastCalc = AppContext.Rebates.Calculation.GetRebateIDsForCalculation(calculation.ID);
                foreach (var rebate in rebates)
                {
                    // Only members of the last calculation are marked. Every other rebate keeps
                    // IsInLastCalculated as null rather than false, and all rebates stay null when
                    // there is no calculation.
                    if (idsForLastCalc.Contains(rebate.ID))
                    {
                        rebate.IsInLastCalculated = true;
                    }
                }
            }
            return rebates;
        }

        /// <summary>
        /// Gets all potential parent rebates for a particular rebate. Use this in conjunction with the optional skip and take parameters.
        /// </summary>
        /// <param name="projectID">The ID of the project the parent rebate candidates are in</param>
        /// <returns>A paginated list of potential parent rebates</returns>
        [HttpGet, Route("~/rebates/api/projects/{projectID}/potential-parents")]
        public IEnumerable<Dorlavex.Rebates.Models.Rebate> GetAllPotentialParentsForProject(int projectID,
                                                                                         [FromUri] PageRequest request)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);

            // Returns the plain Rebate models rather than ApiRebate, so none of the display fields
            // are added; the total count goes to AddEnumerableHeaders and only Results is
            // returned.
            var parentCandidates = AppContext.Rebates.Rebate.GetAllPotentialParentsForProject(projectID, request);
            AddEnumerableHeaders(parentCandidates.TotalCount);
            return parentCandidates.Results;
        }

        /// <summary>
        /// Returns the rebate's bracket count. On a miss, the whole project's ID-to-count map is
        /// fetched and merged in, so later rebates from the same project are served from the
        /// dictionary. For example, 20 rebates of one project cost one helper call. If the rebate
        /// is absent from that map, the indexer throws KeyNotFoundException.
        /// </summary>
        private int GetCachedBracketCountForRebate(Dorlavex.Rebates.Models.Rebate rebate)
        {
            if (RebateIDToBracketCount == null)
            {
                RebateIDToBracketCount = new Dictionary<int, int>();
            }

            if (!RebateIDToBracketCount.ContainsKey(rebate.ID))
            {
                var mergeWith = AppContext.Rebates.RebatesHelper.GetRebateIDToBracketCountForProject(rebate.ProjectID);
                RebateIDToBracketCount.Merge(mergeWith);
            }

            return RebateIDToBracketCount[rebate.ID];
        }

        /// <summary>
        /// Caches each project's DatabaseId after a GetByID lookup. A project whose DatabaseId has
        /// no value is not added, so the indexer at the end throws KeyNotFoundException for it.
        /// </summary>
        private int GetCachedDatabaseIdForProject(int projectID)
        {
            if (ProjectIDToDatabaseId == null)
            {
                ProjectIDToDatabaseId = new Dictionary<int, int>();
            }

            if (!ProjectIDToDatabaseId.ContainsKey(projectID))
            {
                if (AppContext.Rebates.Project.GetByID(projectID).DatabaseId.HasValue)
                {
                    ProjectIDToDatabaseId.Add(projectID, AppContext.Rebates.Project.GetByID(projectID).DatabaseId.Value);
                }
            }

            return ProjectIDToDatabaseId[projectID];
        }

        /// <summary>
        /// Uses the same project-wide fill as GetCachedBracketCountForRebate, here for whether each
        /// rebate is a parent.
        /// </summary>
        private bool GetCachedIsParentForRebate(Dorlavex.Rebates.Models.Rebate rebate)
        {
            if (RebateIDToIsParent == null)
            {
                RebateIDToIsParent = new Dictionary<int, bool>();
            }

            if (!RebateIDToIsParent.ContainsKey(rebate.ID))
            {
                var mergeWith = AppContext.Rebates.RebatesHelper.GetRebateIDToIsParentForProject(rebate.ProjectID);
                RebateIDToIsParent.Merge(mergeWith);
            }

            return RebateIDToIsParent[rebate.ID];
        }

        /// <summary>
        /// Maps a child rebate's ID to its parent's name. Rebates with no ParentID return null
        /// before the cache is touched, so they never trigger the project-wide fetch.
        /// </summary>
        private string GetCachedParentName(Dorlavex.Rebates.Models.Rebate rebate)
        {
            if (rebate.ParentID == null)
            {
                return null;
            }

            if (RebateIDToParentName == null)
            {
                RebateIDToParentName = new Dictionary<int, string>();
            }

            if (!RebateIDToParentName.ContainsKey(rebate.ID))
            {
                var mergeWith = AppContext.Rebates.RebatesHelper.GetRebateIDToParentNameForProject(rebate.ProjectID);
                RebateIDToParentName.Merge(mergeWith);
            }

            return RebateIDToParentName[rebate.ID];
        }

        private IEnumerable<ApiRebate> RebatesQueryResponse(int? projectID,
                                                            ActiveView view,
                                                            int groupID,
                                                            string type,
                                                            string search,
                                                            int? parentID,
                                                            PageRequest pageRequest,
                                                            bool includeIsParent = false)
        {
            // Translates client grid column names into query paths: groupDescription becomes
            // RBTGroup.Description and parentName becomes Parent.Code. Any other value passes
            // through unchanged. This mutates the caller's PageRequest.
            switch (pageRequest.SortColumn)
            {
                case "groupDescription":
                    pageRequest.SortColumn = "RBTGroup.Description";
                    break;
                case "parentName":
                    pageRequest.SortColumn = "Parent.Code";
                    break;
            }

            var request = AppContext.Rebates.Rebate.GetFiltered(projectID, pageRequest, view, groupID, type, search, parentID);
            AddEnumerableHeaders(request.TotalCount);
            // This is deferred, so ContextToApi runs only when the result is enumerated, after
            // AddEnumerableHeaders. Only includeIsParent is forwarded and includeHasTransactions
            // stays false, so these lists never carry the transaction flags.
            return request.Results.Select(r => ContextToApi(r, includeIsParent));
        }
    }
}
