/*
 * Stores a latitude and longitude against an address string, which is required.
 */
namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Geo cache table
    /// </summary>
    public class GeoCache
    {
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage="REQUIRED_PROPERTY")]
        public string Address { get; set; }

        public int ID { get; set; }

        /// <summary>
        /// decimal keeps coordinates as exact decimal digits rather than binary floating point.
        /// </summary>
        public decimal Latitude { get; set; }

        public decimal Longitude { get; set; }
    }
}
