/*
 * Sends a health-check metric in the background, but only when the system setting allows it. The
 * licence name, service URL and current UTC time are read on the calling thread. A new task then
 * builds a MetricsContext from them, asks the caller's producer for the request and hands it to
 * the Hangfire health-check sender. Send returns without waiting for that task.
 */
using System;
using System.Threading.Tasks;
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models.Solutions;
using Dorlavex.Master.Repositories;
using Shared.DateTimeProvider;
using Newtonsoft.Json;

namespace Dorlavex.Models.SolutionTemplates
{
    public class HealthCheckSender : IHealthCheckSender
    {
        public HealthCheckSender(ISystemSettingRepository systemSettings, ILicenceSettingContext licenceSettings, 
            IDateTimeProvider dateTimeProvider)
        {
            SystemSettings = systemSettings;
            LicenceSettings = licenceSettings;
            DateTimeProvider = dateTimeProvider;
        }

        private ISystemSettingRepository SystemSettings { get; }
        private ILicenceSettingContext LicenceSettings { get; }
        private IDateTimeProvider DateTimeProvider { get; }

        public void Send(Func<MetricsContext, MetricsRequestModel> metricsProducer)
        {
            // With health checks turned off, the producer is never invoked.
            if (!SystemSettings.Send_Health_Check)
            {
                return;
            }

            var licenceName = LicenceSettings.Licence_Name;
            var serviceUrl = SystemSettings.Service_URL;
            // Read before the task starts, so the metric's time is the moment Send was called, not
            // the moment the task runs.
            var now = DateTimeProvider.GetDateTimeUtcNow();

            var dorlavexUserID = 1; //this is a task performed by Dorlavex not on behalf of a given user
            Task.Factory.StartNew(() =>
            {
                Dorlavex.Hangfire.HealthCheck.SendMetric(metricsProducer.Invoke(new MetricsContext()
                {
                    LicenceName = licenceName,
                    SendTime = now,
                    OrgUserID = dorlavexUserID
                }), serviceUrl);
            });
        }
    }
}
