/*
 * Endpoints to delete, create and update rebate groups, each of which first logs the hit. Create
 * and update return the group as read back from the store, not the object that was sent.
 */
using System.Web;
using System.Web.Http;
using Dorlavex.Loggers;
using Dorlavex.Rebates.Models;

namespace Dorlavex.Controllers.API.Rebates
{
    [RoutePrefix("rebates/api/groups")]
    public class GroupsController : BaseApiController
    {
        [HttpDelete]
        // ReSharper disable once RouteTemplates.RouteParameterConstraintNotResolved
        [Route("{groupID}")]
        public void Delete(int groupID)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
            AppContext.Rebates.Group.Delete(groupID);
        }

        /// <summary>
        /// The ~ prefix makes this an absolute route, and it resolves to the same path as the
        /// controller's route prefix.
        /// </summary>
        [HttpPost]
        // ReSharper disable once RouteTemplates.ActionRoutePrefixCanBeExtracted
        [Route("~/rebates/api/groups")]
        public Group Post(Group group)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);

            // Create has to fill group.ID, because the read-back on the next step uses it.
            AppContext.Rebates.Group.Create(group);

            return AppContext.Rebates.Group.GetByID(group.ID);
        }

        [HttpPut]
        // ReSharper disable once RouteTemplates.RouteParameterConstraintNotResolved
        [Route("{groupID}")]
        public Group Put(int groupID, [FromBody] Group group)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
            // The route ID overwrites any ID in the body, so the URL decides which group gets
            // updated.
            group.ID = groupID;
            AppContext.Rebates.Group.Update(group);

            return AppContext.Rebates.Group.GetByID(groupID);
        }
    }
}
