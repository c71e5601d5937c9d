/*
 * Sends one metric to the health check service when the Send_Health_Check setting is on. The
 * delegate overload checks the setting before calling the creator, so a disabled check never
 * builds the metric. Both overloads wrap the metric in a MetricsRequestModel, stamp the licence
 * name and send it on a background task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Master;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Repositories;

namespace Dorlavex.Models.Hangfire.HealthCheckComponents.Requests
{
	public class HealthCheckMetricSender
	{
		public delegate MetricModel CreateMetricModel();

		public static void SendHealthCheckMetric(ISystemSettingRepository systemSettings
			, ILicenceSettingContext licenceSettingContext
			, CreateMetricModel metricModelCreator)
		{
			if (!CanSendHealthCheck(systemSettings))
				return;
			var metricModel = metricModelCreator();
			SendHealthCheckMetric(systemSettings, licenceSettingContext, metricModel);
		}

		public static void SendHealthCheckMetric(ISystemSettingRepository systemSettings, ILicenceSettingContext licenceSettingContext, MetricModel metricModel)
		{
			if (!CanSendHealthCheck(systemSettings))
				return;

			// Settings are read on the calling thread; the task only captures the prepared request
			// and the URL.
			var healthCheckServiceUrl = systemSettings.Service_URL;

			var healthCheckRequest = new MetricsRequestModel
			{
				Metrics = new List<MetricModel>
				{
					metricModel
				}
			};
			new PrepareHealthCheckRequest(licenceSettingContext).PrepareRequest(healthCheckRequest);

			// The task is neither awaited nor observed, so the caller returns immediately and an
			// exception thrown inside SendMetric does not reach it.
			Task.Factory.StartNew(() =>
			{
				Dorlavex.Hangfire.HealthCheck.SendMetric(healthCheckRequest, healthCheckServiceUrl);
			});
		}

		private static bool CanSendHealthCheck(ISystemSettingRepository systemSettings)
		{
			return systemSettings.Send_Health_Check;
		}
	}
}
