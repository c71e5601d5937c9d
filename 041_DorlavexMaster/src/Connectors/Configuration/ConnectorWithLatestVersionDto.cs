/*
 * Flat shape combining a connector's own fields with its latest version's comment, bundle,
 * channel, branch and configuration. SolutionID is nullable, so it may be absent.
 */
namespace Dorlavex.Master.Connectors.Configuration
{
    public class ConnectorWithLatestVersionDto
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Schedule { get; set; }
        public int? SolutionID { get; set; }
        public int LatestVersionID { get; set; }
        public string Comment { get; set; }
        public string Bundle { get; set; }
        public string Channel { get; set; }
        public string Branch { get; set; }
        public string Configuration { get; set; }
    }
}
