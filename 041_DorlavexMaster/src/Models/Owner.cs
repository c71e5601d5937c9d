using Dorlavex.Identity;
using Newtonsoft.Json;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Owner value
    /// </summary>
    public class Owner
    {
        /// <summary>
        /// Used for geo-caching mostly
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int ID { get; set; }

        /// <summary>
        /// Name and Username have no validation rules here.
        /// </summary>
        public string Name { get; set; }

        public string Username { get; set; }
    }
}
