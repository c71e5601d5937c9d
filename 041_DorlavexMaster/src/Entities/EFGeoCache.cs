
/*
 * Pairs an address with its latitude and longitude, both stored as decimal(9,6).
 */
namespace Dorlavex.Master.Entities
{
	public partial class EFGeoCache
	{
		public int ID { get; set; }
		public string Address { get; set; }
		public decimal Latitude { get; set; }
		public decimal Longitude { get; set; }
	}
}
