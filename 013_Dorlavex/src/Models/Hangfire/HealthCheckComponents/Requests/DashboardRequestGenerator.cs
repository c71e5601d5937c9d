/*
 * Builds the dashboard inventory request, filed under the licence name. It produces one
 * DashboardModel per dashboard in the dashboard context, carrying the dashboard's ID and name,
 * whether it has an external ID, and an owner contact when an owner ID exists.
 */
using System.Collections.Generic;
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Models.Hangfire.HealthCheckComponents.Requests;
using Dorlavex.Master;
using Dorlavex.Master.Contexts;

namespace Dorlavex.Models.Hangfire.HealthCheckComponents.Requests
{
	using DashboardModel = Dorlavex.Cloud.HealthCheck.DashboardModel;

	public class DashboardRequestGenerator
	{
		public DashboardRequestGenerator(MasterContext master, ILicenceSettingContext licenceSettings, IDashboardContext dashboardContext)
		{
			this.Master = master;
			LicenceSettings = licenceSettings;
			DashboardContext = dashboardContext;
		}

		private MasterContext Master { get; }
		private ILicenceSettingContext LicenceSettings { get; }
		private IDashboardContext DashboardContext { get; }

		public DashboardRequestModel Generate()
		{
			var licenceName = LicenceSettings.Licence_Name;
			var dashboardRequest = new DashboardRequestModel
			{
				LicenceName = licenceName,
				Dashboards = new List<DashboardModel>()
			};

			foreach (var dashboard in DashboardContext.GetAll())
			{
				var dashboardModel = new DashboardModel
				{
					ID = dashboard.ID,
					Name = dashboard.Name,
					IsExternal = !string.IsNullOrWhiteSpace(dashboard.ExternalID)
				};
				// Dashboards without an owner leave Owner unset rather than getting an empty
				// contact.
				if (dashboard.OwnerID.HasValue)
				{
					dashboardModel.Owner = new ContactModel
					{
						OrgUserID = dashboard.OwnerID.Value
					};
				}

				dashboardRequest.Dashboards.Add(dashboardModel);
			}
			return dashboardRequest;
		}
	}
}
