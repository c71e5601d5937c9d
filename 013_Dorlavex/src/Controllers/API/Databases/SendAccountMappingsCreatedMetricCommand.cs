/*
 * Input for SendAccountMappingsCreatedMetricHandler, which sends nothing unless WasSyncItemCreated
 * is true.
 */
namespace Dorlavex.Controllers.API.Databases
{
    public class SendAccountMappingsCreatedMetricCommand
    {
        public int AccountCount { get; set; }

        public string Database { get; set; }

        public string Statement { get; set; }

        public int UserID { get; set; }

        public bool WasSyncItemCreated { get; set; }
    }
}
