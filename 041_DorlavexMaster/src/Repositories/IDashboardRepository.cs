using System.Collections.Generic;
using Dorlavex.Identity;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Repositories
{
	/// <summary>
	/// Reads across a dashboard and its lines, widgets, owner and databases. None of these calls
	/// checks the current user's rights: external links and sessionless queries use them.
	/// </summary>
	public interface IDashboardRepository
	{
		/// <summary>
		/// Owned dashboards, those shared with the user directly, and those in the user's folders, once each.
		/// </summary>
		IEnumerable<Dashboard> GetAllForUser(int userID);

		Dashboard GetByWidgetId(int widgetID);

		/// <summary>
		/// Null when the dashboard has no owner.
		/// </summary>
		User GetOwner(int dashboardID);

		User GetDashboardOwnerForWidget(int widgetID);

		/// <summary>
		/// In line order, then widget order.
		/// </summary>
		IEnumerable<Widget> GetWidgets(int dashboardID);

		/// <summary>
		/// The databases its widgets query, nested widgets included.
		/// </summary>
		List<int> GetDatabaseIDs(int dashboardID);

		IEnumerable<Models.Database> GetDatabases(int dashboardID);

		/// <summary>
		/// The owner's dashboards that have an external link and a widget on the database.
		/// </summary>
		List<Dashboard> GetDashboardsWithExternalLinksForOwnerAndDatabase(UserId ownerID, int databaseID);
	}
}
