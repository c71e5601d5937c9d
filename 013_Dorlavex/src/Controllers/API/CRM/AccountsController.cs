/*
 * Serves CRM account endpoints over Web API: a paged lookup of accounts a user may edit, a grid
 * listing, create, update and soft-delete flags. Writes go straight to AppContext.CRM.Accounts.
 * Create and update then reread the stored record and wrap it through ContextToApi, so the reply
 * also says whether the current user may edit it.
 */
using System.Collections.Generic;
using System.Web.Http;
using Dorlavex.CRM.Models;
using Dorlavex.Identity;
using Shared.Extensions;
using Shared.Helpers;
using System.Linq;

namespace Dorlavex.Controllers.API.CRM
{
	[RoutePrefix("crm/api/accounts")]
	public class AccountsController : BaseApiController
	{
		public class ApiAccountsSearch
		{
			public bool HasMore { get; set; }
			public IEnumerable<object> Rows { get; set; }
		}

		public class ApiAccount : Account
		{
			public bool? IsEditable { get; set; }

			/// <summary>
			/// Serializers that follow the ShouldSerialize naming pattern, such as Json.NET, leave
			/// IsEditable out of the output while it is null.
			/// </summary>
			public bool ShouldSerializeIsEditable()
			{
				return IsEditable != null;
			}
		}


		[HttpGet, Route("~/crm/api/users/{userID}/editable-accounts")]
		public ApiAccountsSearch GetAllEditableAccountsForUser(GlobalIdentifier userID, int page = 1, string search = null)
		{
			var userId = LookupUserId(userID);
			var results = new ApiAccountsSearch();

			// Pages hold 100 rows, and the same figure drives HasMore below.
			var resultsTuple = AppContext.CRM.Accounts.GetAllEditableForUser(userId.Value, search, page, 100);

			var dataTable = resultsTuple.Item1;
			var totalRecordCount = resultsTuple.Item2;

			// Each row becomes a value/text pair taken from its ID and Name columns.
			results.Rows = dataTable.Select().Select(a => new {value = a["ID"], text = a["Name"]});
			// More pages remain while the total exceeds the rows seen so far. With 250 matches,
			// page 2 gives 250 > 200 (true) and page 3 gives 250 > 300 (false).
			results.HasMore = (totalRecordCount > page * 100);
			return results;
		}

		[HttpGet, Route("~/crm/api/users/{userID}/accounts/grid")]
		public GridResponse GetGrid(GlobalIdentifier userID, [FromUri] GridRequest request)
		{
			var userId = LookupUserId(userID);
			LookupGridRequestFilter(request.Filter);
			(var dataTable, var totalRecordCount) = AppContext.CRM.Accounts.GetGridForUser(userId.Value, request);
			AddEnumerableHeaders(totalRecordCount);

			return GridResponse.FromDataTable(dataTable, null, totalRecordCount);
		}

		[HttpPost, Route("")]
		public ApiAccount Post(Account account)
		{
			AppContext.CRM.Accounts.Create(account);
			return ContextToApi(AppContext.CRM.Accounts.GetByID(account.ID, true, false), true);
		}

		[HttpPut, Route("{id}")]
		public ApiAccount Put(int id, [FromBody] Account account)
		{
			// The route id overrides any ID sent in the body.
			account.ID = id;
			AppContext.CRM.Accounts.Update(account);
			return ContextToApi(AppContext.CRM.Accounts.GetByID(id, true, false), true);
		}

		[HttpPost, Route("{id}/set-is-deleted")]
		public void SetIsDeleted(int id)
		{
			AppContext.CRM.Accounts.SetIsDeleted(id);
		}

		[HttpPost, Route("set-is-deleted")]
		public void SetIsDeleted([FromUri]List<int> ids)
		{
			AppContext.CRM.Accounts.SetIsDeleted(ids);
		}

		private ApiAccount ContextToApi(Account account, bool includeIsEditable = false)
		{
			var res = new ApiAccount();
			res.CopyProperties(account);
			if (includeIsEditable)
			{
				res.IsEditable = AppContext.CRM.Accounts.CurrentUserCanEdit(res.ID);
			}
			return res;
		}
	}
}
