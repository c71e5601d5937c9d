/*
 * Menu entry with ID, name and description. OwnerID may be null and passes through the nullable
 * UserId identifier converter.
 */
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.Models.API
{
    public class ApiMenuItem
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        [JsonConverter(typeof(GlobalIdentifierNullableConverter<UserId>))]
        public int? OwnerID { get; set; }
    }
}
