/*
 * Queries dashboard access for many users at once. Each row pairs a dashboard id and name with
 * user ids, returned either as an IQueryable keyed by int ids or as a sequence keyed by UserId
 * values.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Identity;

namespace Dorlavex.Master.Queryables
{
	public interface IBulkUserDashboardAccessQuery
	{
		IQueryable<Row> QueryByUsers(IEnumerable<int> userIds);

		IEnumerable<Row> ConsumeByUsers(IEnumerable<UserId> userIds);

		public record Row
		{
			public int DashboardID { get; init; }

			public string DashboardName { get; init; }

			public IEnumerable<int> UserIDs { get; init; }
		}
	}
}
