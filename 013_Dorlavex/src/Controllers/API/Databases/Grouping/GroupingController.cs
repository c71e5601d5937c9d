/*
 * Passes grouping requests for a database straight to IGroupingService: create under a parent
 * dimension, delete, list all, update a dimension, and update its mappings. Each action hands the
 * route and body values through without adding logic of its own.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Groupings;
using Dorlavex.Master.Models;
using Dorlavex.MultiLingual.LanguageResources;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;

namespace Dorlavex.Controllers.API.Databases.Grouping
{
    [RoutePrefix("api/databases/{databaseID}/grouping")]
    public class GroupingController : BaseApiController
    {
        readonly IGroupingService _groupingService;

        public GroupingController(IGroupingService groupingService)
        {
            _groupingService = groupingService;
        }

        [HttpPost]
        [Route("{parentDimensionGlobalId}")]
        public GroupingDimensionWithMappings Create(int databaseId, Guid parentDimensionGlobalId, [FromBody] GroupingDimensionWithMappings model)
        {
            // The service receives the posted model and the same object is returned, so any
            // changes the service makes to it appear in the response.
            _groupingService.Create(databaseId, parentDimensionGlobalId, model);
            return model;
        }

        [HttpDelete]
        [Route("{parentDimensionGlobalId}/{groupingDimensionId}")]
        public void Delete(int groupingDimensionId)
        {
            _groupingService.Delete(groupingDimensionId);
        }

        [HttpGet]
        [Route("")]
        public List<GroupingWithDimensions> GetAll(int databaseID)
        {
            return _groupingService.GetAll(databaseID);
        }

        [HttpPut]
        [Route("{parentDimensionGlobalId}/{groupingDimensionId}")]
        public void Update(int groupingDimensionId, [FromBody] GroupingDimension model)
        {
            // The body model alone drives the update; groupingDimensionId from the route is not
            // passed to the service.
            _groupingService.Update(model);
        }

        [HttpPut]
        [Route("{parentDimensionGlobalId}/{groupingDimensionId}/mappings")]
        public void UpdateMappings(int groupingDimensionId, [FromBody] ICollection<GroupingMapping> models)
        {
            // The mapping collection replaces or updates the mappings for the dimension named in
            // the route.
            _groupingService.UpdateMappings(groupingDimensionId, models);
        }
    }
}
