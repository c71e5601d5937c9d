/*
 * Database entry for a menu. Type is written as its enum name rather than a number. LastVerified
 * is a DateTimeOffset, so it keeps its offset, unlike LastBuilt and ModifiedOn.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dorlavex.Models.API
{
    public class ApiUserDatabaseMenuItem
    {
        public int ID { get; set; }
        public Guid GlobalId { get; set; }
        public string DisplayName { get; set; }
        public bool IsAvailable { get; set; }
        public int? Sequence { get; set; }
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DatabaseType Type { get; set; }
        public DateTime? LastBuilt { get; set; }
        public DateTime ModifiedOn { get; set; }
        public DateTimeOffset? LastVerified { get; set; }

        public IEnumerable<Owner> Owners { get; set; }
    }
}
