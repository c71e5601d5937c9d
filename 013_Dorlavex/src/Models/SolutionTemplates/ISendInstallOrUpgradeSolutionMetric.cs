/*
 * Reports an install or upgrade through an operation string, with flags for mapping and success.
 */
using Dorlavex.Master.Models.Solutions;

namespace Dorlavex.Models.SolutionTemplates
{
    public interface ISendInstallOrUpgradeSolutionMetric
    {
        void SendCreateHealthCheckMetric(Solution solution, string operation, bool requiredMapping, bool success);
    }
}
