/*
 * Answers dashboard reads by walking entity navigation properties (user to dashboards, dashboard
 * to lines to widgets, widget to line to dashboard) and handing the resulting entities to the
 * dashboard or widget context to build models. Database lookups go through lines: the dashboard's
 * line IDs go to the widget context, and the database IDs it returns go to the database
 * repository.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Models;
using EFDashboard = Dorlavex.Master.Entities.Dashboard;

namespace Dorlavex.Master.Repositories
{
	internal class DashboardRepository : IDashboardRepository
	{
		internal DashboardRepository(IInternalDashboardContext dashboards, IUserContext users, IDatabaseRepository databases, IInternalWidgetContext widgets)
		{
			Dashboards = dashboards;
			Users = users;
			Databases = databases;
			Widgets = widgets;
		}

		private IInternalDashboardContext Dashboards { get; }
		private IUserContext Users { get; }
		private IDatabaseRepository Databases { get; }
		private IInternalWidgetContext Widgets { get; }

		public IEnumerable<Dashboard> GetAllForUser(int userID)
		{
			var user = Users.GetEntityByID(userID);
			// Union drops a dashboard reached by two routes, for example one the user owns that
			// also sits in one of the user's folders, so it appears once.
			var entities = user.Dashboards
				.Union(user.UserDashboards.Select(ud => ud.Dashboard))
				.Union(user.UserFolders.SelectMany(uf => uf.Folder.Dashboards))
				.Distinct()
				.ToList();
			return Dashboards.CreateModelsFromEntities(entities);
		}

		public Dashboard GetByWidgetId(int widgetID) =>
			Dashboards.CreateModelFromEntity(GetDashboardEntityForWidget(widgetID));

		public User GetOwner(int dashboardID) =>
			GetOwner(Dashboards.GetEntityByID(dashboardID));

		public User GetDashboardOwnerForWidget(int widgetID) =>
			GetOwner(GetDashboardEntityForWidget(widgetID));

		public IEnumerable<Widget> GetWidgets(int dashboardID)
		{
			var entities = Dashboards.GetEntityByID(dashboardID).Lines
				.OrderBy(line => line.Position)
				.SelectMany(line => line.Widgets.OrderBy(widget => widget.Position))
				.ToList();
			return Widgets.CreateModelsFromEntities(entities);
		}

		public List<int> GetDatabaseIDs(int dashboardID)
		{
			var lineIDs = Dashboards.GetEntityByID(dashboardID).Lines.Select(line => line.ID).ToList();
			return Widgets.GetDatabaseIdsForLines(lineIDs).ToList();
		}

		public IEnumerable<Models.Database> GetDatabases(int dashboardID) =>
			Databases.GetByIDs(GetDatabaseIDs(dashboardID));

		public List<Dashboard> GetDashboardsWithExternalLinksForOwnerAndDatabase(UserId ownerID, int databaseID)
		{
			// Keeps only dashboards with an ExternalID and at least one widget, on any line, that
			// uses databaseID.
			var entities = Dashboards.GetAllDashboardsOwnedBy(ownerID)
				.Where(dashboard => dashboard.ExternalID != null)
				.Where(dashboard => dashboard.Lines.Any(line => line.Widgets.Any(widget => widget.DatabaseID == databaseID)))
				.ToList();
			return Dashboards.CreateModelsFromEntities(entities).ToList();
		}

		private EFDashboard GetDashboardEntityForWidget(int widgetID) =>
			Widgets.GetEntityByID(widgetID).Line.Dashboard;

		/// <summary>
		/// A dashboard without an owner yields null without calling the user context.
		/// </summary>
		private User GetOwner(EFDashboard dashboard) =>
			dashboard.OwnerID.HasValue ? Users.WithoutAuth_GetByID(dashboard.OwnerID.Value) : null;
	}
}
