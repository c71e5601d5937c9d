/*
 * Request model that adds string filters for a log query to the paging fields it inherits from
 * PageRequest.
 */
using Shared.Helpers;

namespace Dorlavex.Controllers.API
{
    public class ApiLogsRequest : PageRequest
    {
        public string Search { get; set; }

        public string Type { get; set; }

        public string Username { get; set; }

        // Source Log Specific Fields
        public string SearchColumn { get; set; }

        public string SourceName { get; set; }
    }
}
