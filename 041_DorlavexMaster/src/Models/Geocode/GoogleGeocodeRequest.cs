using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Dorlavex.Master.Models.Geocode
{
    /// <summary>
    /// One lookup of an address with the Google Maps Geocoding API. Execute fills Response or throws
    /// a GeocodeException; a refused key, a spent quota or an unreachable service are fatal.
    /// </summary>
    public class GoogleGeocodeRequest
    {
        private const string ServiceUrl = "https://maps.googleapis.com/maps/api/geocode/json";

        /// <summary>
        /// Statuses after which every further lookup would fail as well.
        /// </summary>
        private static readonly HashSet<string> FatalStatuses = new HashSet<string> { "OVER_DAILY_LIMIT", "OVER_QUERY_LIMIT", "REQUEST_DENIED" };

        public GoogleGeocodeRequest(string address, string key)
        {
            Address = address;
            Key = key;
        }

        public string Address { get; }

        private string Key { get; }

        public GoogleGeocodeResponse Response { get; private set; }

        public void Execute()
        {
            var url = $"{ServiceUrl}?address={Uri.EscapeDataString(Address ?? string.Empty)}&key={Uri.EscapeDataString(Key ?? string.Empty)}";

            string json;
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    json = client.DownloadString(url);
                }
            }
            catch (WebException ex)
            {
                throw new GeocodeException(Address, null, ex.Message, isFatal: true, ex);
            }

            var response = JsonConvert.DeserializeObject<GoogleGeocodeResponse>(json);

            if (response?.Status != "OK" || response.Results == null || !response.Results.Any())
            {
                var status = response?.Status ?? "INVALID_RESPONSE";
                throw new GeocodeException(Address, status, response?.ErrorMessage ?? status, FatalStatuses.Contains(status));
            }

            Response = response;
        }
    }

    /// <summary>
    /// The parts of the Geocoding API's JSON answer that are read.
    /// </summary>
    public class GoogleGeocodeResponse
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("error_message")]
        public string ErrorMessage { get; set; }

        [JsonProperty("results")]
        public List<GoogleGeocodeResult> Results { get; set; } = new List<GoogleGeocodeResult>();

        /// <summary>
        /// The location of the first (best) match.
        /// </summary>
        public GoogleGeocodeLocation GetLocation() => Results.First().Geometry.Location;
    }

    public class GoogleGeocodeResult
    {
        [JsonProperty("geometry")]
        public GoogleGeocodeGeometry Geometry { get; set; }
    }

    public class GoogleGeocodeGeometry
    {
        [JsonProperty("location")]
        public GoogleGeocodeLocation Location { get; set; }
    }

    public class GoogleGeocodeLocation
    {
        [JsonProperty("lat")]
        public double Latitude { get; set; }

        [JsonProperty("lng")]
        public double Longitude { get; set; }
    }
}
