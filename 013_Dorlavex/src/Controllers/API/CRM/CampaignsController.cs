/*
 * Provides CRM campaign endpoints: grid listing, create, update, and delete by one id or a list of
 * ids, each passed to AppContext.CRM.Campaigns. Create and update return the campaign as reread
 * from the store after the write.
 */
using System.Collections.Generic;
using System.Web.Http;
using Dorlavex.CRM.Models;
using Shared.Extensions;
using Shared.Helpers;

namespace Dorlavex.Controllers.API.CRM
{
	[RoutePrefix("crm/api/campaigns")]
	public class CampaignsController : BaseApiController
	{
		[HttpDelete, Route("{id}")]
		public void Delete(int id)
		{
			AppContext.CRM.Campaigns.Delete(id);
		}

		[HttpDelete, Route("")]
		public void Delete([FromUri] List<int> ids)
		{
			AppContext.CRM.Campaigns.Delete(ids);
		}

		[HttpGet, Route("grid")]
		public GridResponse GetGrid([FromUri] GridRequest request)
		{
			LookupGridRequestFilter(request.Filter);
			(var dataTable, var totalRecordCount) = AppContext.CRM.Campaigns.GetGrid(request);
			// The total count goes both into the response headers and into the GridResponse.
			AddEnumerableHeaders(totalRecordCount);

			return GridResponse.FromDataTable(dataTable, null, totalRecordCount);
		}

		[HttpPost, Route("")]
		public Campaign Post(Campaign campaign)
		{
			AppContext.CRM.Campaigns.Create(campaign);
			return AppContext.CRM.Campaigns.GetByID(campaign.ID, true);
		}

		[HttpPut, Route("{id}")]
		public Campaign Put(int id, [FromBody] Campaign campaign)
		{
			// The route id overrides any ID sent in the body.
			campaign.ID = id;
			AppContext.CRM.Campaigns.Update(campaign);
			return AppContext.CRM.Campaigns.GetByID(id, true);
		}
	}
}
