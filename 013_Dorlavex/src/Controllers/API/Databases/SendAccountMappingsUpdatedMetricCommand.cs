/*
 * Input for SendAccountMappingsUpdatedMetricHandler, which sends a metric for every command.
 */
namespace Dorlavex.Controllers.API.Databases
{
    public class SendAccountMappingsUpdatedMetricCommand
    {
        public int AccountCount { get; set; }

        public string Database { get; set; }

        public string Statement { get; set; }

        public int UserID { get; set; }
    }
}
