/*
 * Holds plain name, type and notes describing one sync data source.
 */
namespace Dorlavex.Master.Models.Solutions
{
    public class SyncSource
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public string Notes { get; set; }
    }
}
