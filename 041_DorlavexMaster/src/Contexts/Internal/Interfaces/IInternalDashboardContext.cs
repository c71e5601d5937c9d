/*
 * Internal dashboard contract that joins the public and no-auth dashboard contexts, user transfer
 * and purging, and the Dashboard model-entity pairing. It adds entity deletion for a solution and
 * a query of dashboards by owner.
 */
using System.Linq;
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using Shared.ContextHelpers;

namespace Dorlavex.Master.Contexts.Internal.Interfaces
{
	internal interface IInternalDashboardContext : IDashboardContextWithoutAuth, IDashboardContext, IUserTransferrable, IUserPurgeable,
		IEntityTypeContext<Dashboard, Dorlavex.Master.Entities.Dashboard>
	{
		/// <summary>
		/// withAudit defaults to false.
		/// </summary>
		void DeleteForSolution(Dorlavex.Master.Entities.Dashboard dashboard, bool withAudit = false);
		IQueryable<Dorlavex.Master.Entities.Dashboard> GetAllDashboardsOwnedBy(UserId userID);
	}
}
