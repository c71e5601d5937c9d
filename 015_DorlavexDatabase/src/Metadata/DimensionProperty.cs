/*
 * Associates a Property with the ID of the dimension it belongs to.
 */
namespace Dorlavex.Database.Metadata
{
	public class DimensionProperty
	{
		public int DimensionID { get; set; }
		public Property Property { get; set; }
	}
}
