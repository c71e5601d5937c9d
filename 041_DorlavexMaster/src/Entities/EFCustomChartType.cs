
/*
 * A named chart type with an icon and a text payload.
 */
namespace Dorlavex.Master.Entities
{
	public partial class EFCustomChartType
	{
		public int ID { get; set; }
		public string Name { get; set; }
		public string Icon { get; set; }
		public string Payload { get; set; }
	}
}
