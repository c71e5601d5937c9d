/*
 * Stores an address string paired with a latitude and longitude, both held as decimal values.
 */
namespace Dorlavex.Models.Master
{
    public partial class GeoCache
    {
        public GeoCache()
        {
        }

        public int ID { get; set; }
        public string Address { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
    }
}
