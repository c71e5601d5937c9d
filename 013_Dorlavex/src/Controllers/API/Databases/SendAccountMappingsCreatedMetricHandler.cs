/*
 * Reports an "Account Mappings Created" metric through the injected SendMetric delegate. It does
 * so only when the command says a sync item was created; otherwise Handle returns without sending
 * anything.
 */
using System;
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Models.Hangfire.HealthCheckComponents.Requests;
using Shared.CQS;

namespace Dorlavex.Controllers.API.Databases
{
    public class SendAccountMappingsCreatedMetricHandler
        : ICommandHandler<SendAccountMappingsCreatedMetricCommand>
    {
        public SendAccountMappingsCreatedMetricHandler(
            Action<MetricModel> sendMetric)
        {
            SendMetric = sendMetric;
        }

        private Action<MetricModel> SendMetric { get; }

        public void Handle(SendAccountMappingsCreatedMetricCommand command)
        {
            if (!command.WasSyncItemCreated)
                return;

            var detail = new AccountMappingsCreatedMetricDetail
            {
                AccountCount = command.AccountCount,
                Database = command.Database,
                Statement = command.Statement
            };

            // The metric counts one event per call. The number of accounts travels in the detail
            // object, not in the count.
            var metric = new MetricModelBuilder()
                .WithName("Account Mappings Created")
                .WithCount(1)
                .WithDetail(detail)
                .WithUserID(command.UserID)
                .WithProduct("FS")
                .Build();

            SendMetric(metric);
        }

        /// <summary>
        /// Shape of the metric detail, holding the account count, database and statement copied
        /// from the command.
        /// </summary>
        private class AccountMappingsCreatedMetricDetail
        {
            public int AccountCount { get; set; }

            public string Database { get; set; }

            public string Statement { get; set; }
        }
    }
}
