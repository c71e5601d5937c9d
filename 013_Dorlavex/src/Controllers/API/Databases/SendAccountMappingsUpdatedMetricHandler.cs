/*
 * Reports an "Account Mappings Updated" metric through the injected SendMetric delegate on every
 * call. This differs from the created-metric handler, which sends only when a sync item was
 * created.
 */
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Models.Hangfire.HealthCheckComponents.Requests;
using Shared.CQS;
using System;

namespace Dorlavex.Controllers.API.Databases
{
    public class SendAccountMappingsUpdatedMetricHandler
        : ICommandHandler<SendAccountMappingsUpdatedMetricCommand>
    {
        public SendAccountMappingsUpdatedMetricHandler(
            Action<MetricModel> sendMetric)
        {
            SendMetric = sendMetric;
        }

        private Action<MetricModel> SendMetric { get; }

        public void Handle(SendAccountMappingsUpdatedMetricCommand command)
        {
            var detail = new AccountMappingsUpdatedMetricDetail
            {
                AccountCount = command.AccountCount,
                Database = command.Database,
                Statement = command.Statement
            };

            // The count is fixed at one per call. AccountCount goes into the detail together with
            // the database and statement, while the user ID and the FS product tag mark the
            // metric's source.
            var metric = new MetricModelBuilder()
                .WithName("Account Mappings Updated")
                .WithCount(1)
                .WithDetail(detail)
                .WithUserID(command.UserID)
                .WithProduct("FS")
                .Build();

            SendMetric(metric);
        }

        private class AccountMappingsUpdatedMetricDetail
        {
            public int AccountCount { get; set; }

            public string Database { get; set; }

            public string Statement { get; set; }
        }
    }
}
