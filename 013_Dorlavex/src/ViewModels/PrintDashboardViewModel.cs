/*
 * Wraps already serialized dashboard JSON for printing. The KeyValues reference is fixed, but
 * entries can still be added to it.
 */
using System.Collections.Generic;

namespace Dorlavex.ViewModels
{
	public class PrintDashboardViewModel
	{
		public PrintDashboardViewModel(string dashboardJson)
		{
			DashboardJson = dashboardJson;
			KeyValues = new Dictionary<string, object>();
		}

		public string DashboardJson { get; }
		public Dictionary<string, object> KeyValues { get; }
	}
}
