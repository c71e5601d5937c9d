
/*
 * Assigns the Entity string to a Group within one grouping dimension.
 */
namespace Dorlavex.Master.Entities
{
	public partial class EFGroupingMapping
	{
		public int ID { get; set; }
		public int GroupingDimensionID { get; set; }
		public string Entity { get; set; }
		public string Group { get; set; }
	}
}
