/*
 * Entity for a named custom chart type with an icon and a payload.
 */
namespace Dorlavex.Models.Master
{
    public class CustomChartType
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Payload { get; set; }
    }
}
