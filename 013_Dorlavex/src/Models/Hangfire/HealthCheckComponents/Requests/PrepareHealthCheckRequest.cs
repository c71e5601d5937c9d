/*
 * Copies the licence name from the licence settings onto any IAccountSpecific request, overwriting
 * whatever name the request held before.
 */
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Master.Contexts;

namespace Dorlavex.Models.Hangfire.HealthCheckComponents.Requests
{
	public class PrepareHealthCheckRequest
	{
		public PrepareHealthCheckRequest(ILicenceSettingContext licenceSettingContext)
		{
			LicenceSettingContext = licenceSettingContext;
		}

		private ILicenceSettingContext LicenceSettingContext { get; }

		public void PrepareRequest(IAccountSpecific request)
		{
			request.LicenceName = LicenceSettingContext.Licence_Name;
		}
	}
}
