/*
 * Sends health-check metrics built by a function the caller supplies, which receives a
 * MetricsContext.
 */
using Dorlavex.Cloud.HealthCheck;
using System;

namespace Dorlavex.Models.SolutionTemplates
{
    public interface IHealthCheckSender
    {
        void Send(Func<MetricsContext, MetricsRequestModel> metricsProducer);
    }
}
