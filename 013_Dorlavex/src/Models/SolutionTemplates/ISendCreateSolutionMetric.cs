/*
 * Sends a create health-check metric for a given solution.
 */
using Dorlavex.Master.Models.Solutions;

namespace Dorlavex.Models.SolutionTemplates
{
    public interface ISendCreateSolutionMetric
    {
        void SendCreateHealthCheckMetric(Solution solution);
    }
}
