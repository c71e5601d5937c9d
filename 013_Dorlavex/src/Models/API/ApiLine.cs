/*
 * Data holder for a line on a dashboard: its ID, owning dashboard, name, description and position.
 */
namespace Dorlavex.Models.API
{
    public class ApiLine
    {
        public int DashboardID { get; set; }
        public string Description { get; set; }
        public int ID { get; set; }
        public string Name { get; set; }
        public int Position { get; set; }
    }
}
