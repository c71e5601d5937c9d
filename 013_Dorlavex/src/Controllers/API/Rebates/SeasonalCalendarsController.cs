using Dorlavex.Controllers;
using Dorlavex.Controllers.API;
using Dorlavex.Loggers;
using Dorlavex.Rebates.Models;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace Dorlavex.Controllers.API.Rebates
{
    /// <summary>
    /// SeasonalCalendarsController allows you to manipulate SeasonalCalendars
    /// </summary>
    [RoutePrefix("rebates/api/seasonalCalendars")]
    public class SeasonalCalendarsController : BaseApiController
    {
        /// <summary>
        /// Calendar response with posting status and attached-rebate count added.
        /// </summary>
        public class ApiSeasonalCalendar : SeasonalCalendar
        {
            public int? CountOfAttachedRebates { get; set; }
            public bool? IsPosted { get; set; }

            /// <summary>
            /// Both extras are left out of the JSON when null.
            /// </summary>
            public bool ShouldSerializeCountOfAttachedRebates() => CountOfAttachedRebates != null;
            public bool ShouldSerializeIsPosted() => IsPosted != null;
        }

        /// <summary>
        /// ContextToApi converts model objects to API serializable objects
        /// </summary>
        /// <param name="seasonalCalendar">SeasonalCalendar to be converted</param>
        /// <returns>ApiSeasonalCalendar that is ready to be serialized</returns>
        public ApiSeasonalCalendar ContextToApi(Dorlavex.Rebates.Models.SeasonalCalendar seasonalCalendar)
        {
            var apiSeasonalCalendar = new ApiSeasonalCalendar();
            apiSeasonalCalendar.CopyProperties(seasonalCalendar);
            // Two queries per calendar, so a page of N calendars costs 2N extra calls.
            apiSeasonalCalendar.IsPosted = AppContext.Rebates.SeasonalCalendar.IsCalendarAttachedToPostedTransactions(seasonalCalendar.ID);
            apiSeasonalCalendar.CountOfAttachedRebates = AppContext.Rebates.SeasonalCalendar.CountOfAttachedRebates(seasonalCalendar.ID);
            return apiSeasonalCalendar;
        }


        #region Endpoints
        /// <summary>
        /// Deletes a SeasonalCalendar with a specific ID
        /// </summary>
        /// <param name="id">SeasonalCalendar ID</param>
        [HttpDelete, Route("{id}")]
        public void Delete(int id)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
            AppContext.Rebates.SeasonalCalendar.Delete(id);
        }
        /// <summary>
        /// Get All SeasonalCalendars based on the provided parameters
        /// </summary>
        /// <param name="request"></param>
        /// <returns>A list of SeasonalCalendars</returns>
        [HttpGet, Route("")]
        public IEnumerable<ApiSeasonalCalendar> GetAll([FromUri] PageRequest request)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);

            // Sorting on a column that exists only on the API type cannot be done by the store
            // query.
            var calculatedSortColumn = typeof(ApiSeasonalCalendar).HasNonInheritedProperty(request.SortColumn, StringComparison.InvariantCultureIgnoreCase);
            // For such columns the store is asked with an empty request for every row, and sorting
            // and paging are then done in memory below.
            var fullResponse = AppContext.Rebates.SeasonalCalendar.GetAll(calculatedSortColumn ? new PageRequest() : request);
            // Header count comes from the store query, which is the full total in both cases.
            AddEnumerableHeaders(fullResponse.TotalCount);

            var apiResponse = fullResponse.Results.Select(c => ContextToApi(c));
            if (calculatedSortColumn)
            {
                // Applies sort, skip and take to the converted rows.
                apiResponse = apiResponse.AsQueryable().ApplyPageRequest(request);
            }
            // ToList runs the per-calendar queries before the response is sent.
            return apiResponse.ToList();
        }


        /// <summary>
        /// Creates a new SeasonalCalendar
        /// </summary>
        /// <param name="seasonalCalendar">The SeasonalCalendar to be created</param>
        [HttpPost, Route("")]
        public void Post([FromBody] Dorlavex.Rebates.Models.SeasonalCalendar seasonalCalendar)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
            AppContext.Rebates.SeasonalCalendar.Create(seasonalCalendar);
        }
        /// <summary>
        /// Clones a SeasonalCalendar from an Id and returns the SeasonalCalendar that it currently was saved as.
        /// This is a clone, complete duplciate. So the data is the same, but they are different seasonalCalendars
        /// with different Ids.
        /// </summary>
        /// <param name="id">The SeasonalCalendar Id that is wanting to be saved as.</param>
        /// <returns></returns>
        [HttpPost, Route("{id}/clone")]
        public SeasonalCalendarsController.ApiSeasonalCalendar PostClone(int id)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
            var savedAsSeasonalCalendar = AppContext.Rebates.SeasonalCalendar.Clone(id);
            return ContextToApi(savedAsSeasonalCalendar);
        }

        /// <summary>
        /// Updates a SeasonalCalendar with a specified ID
        /// </summary>
        /// <param name="id">SeasonalCalendar ID</param>
        /// <param name="seasonalCalendar">The data to use in the update</param>
        /// <returns>The newly updated SeasonalCalendar</returns>
        [HttpPut, Route("{id}")]
        public SeasonalCalendarsController.ApiSeasonalCalendar Put(int id, [FromBody] Dorlavex.Rebates.Models.SeasonalCalendar seasonalCalendar)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
            // The route ID always wins over any ID in the body.
            seasonalCalendar.ID = id;
            AppContext.Rebates.SeasonalCalendar.Update(seasonalCalendar);
            return ContextToApi(AppContext.Rebates.SeasonalCalendar.GetByID(seasonalCalendar.ID));
        }
        #endregion
    }
}
