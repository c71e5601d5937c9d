/*
 * Dashboard with two lists of user IDs, one included and one excluded. Both lists are read and
 * written through the UserId list identifier converter.
 */
using Newtonsoft.Json;
using Dorlavex.Identity;
using System.Collections.Generic;

namespace Dorlavex.Models.WebApi
{
    public class BulkUserAvailableDashboard
    {
        public int ID { get; set; }
        public string Name { get; set; }
        [JsonConverter(typeof(GlobalIdentifierListConverter<UserId>))]
        public IEnumerable<int> UserIds { get; set; }
        [JsonConverter(typeof(GlobalIdentifierListConverter<UserId>))]
        public IEnumerable<int> ExcludedUserIds { get; set; }
    }
}
