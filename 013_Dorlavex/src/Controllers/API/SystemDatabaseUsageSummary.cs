/*
 * Data shape for one system database: internal name, display label and size in megabytes.
 */
using System.Web;

namespace Dorlavex.Controllers.API
{
    public class SystemDatabaseUsageSummary
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public decimal SizeInMegabytes { get; set; }
    }
}
