using Dorlavex.Master.Models;

namespace Dorlavex.Models.SolutionTemplates
{
    public interface ISendDeleteSolutionMetric
    {
        //For Health Check delete metric, need to check if Items were kept or deleted
        void SendDeleteHealthCheckMetric(Solution solution, bool keepItems);
    }
}
