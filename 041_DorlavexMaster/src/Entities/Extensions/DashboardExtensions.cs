/*
 * Flattens dashboard lines into widget queries, for one dashboard or for a query of dashboards,
 * and can keep only widgets typed "Query" or "Nested".
 */
using System.Linq;
using Dorlavex.Master.Entities;

namespace Dorlavex.Master.Entities.Extensions
{
	internal static class DashboardExtensions
	{
		internal static IQueryable<Widget> GetAllQueryWidgets(this Dashboard dashboard)
		{
			return dashboard.GetAllWidgets().Where(w => w.Type == "Query" || w.Type == "Nested");
		}

		internal static IQueryable<Widget> GetAllWidgets(this Dashboard dashboard)
		{
			// AsQueryable lets a single dashboard's Lines return IQueryable like the set overload.
			return dashboard.Lines.AsQueryable().SelectMany(l => l.Widgets);
		}

		internal static IQueryable<Widget> GetAllWidgets(this IQueryable<Dashboard> dashboardEntities)
		{
			return dashboardEntities.SelectMany(d => d.Lines).SelectMany(l => l.Widgets);
		}
	}
}
