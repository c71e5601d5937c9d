/*
 * Record with a sequence number, sync item and sync source strings, a type, and modifier audit
 * fields. ModifiedByID goes through GlobalIdentifierConverter<UserId> in JSON, and no property
 * here carries a validation attribute.
 */
using System;
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.CRM.Models
{
    public class MappedItem
    {
        public int ID { get; set; }

        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int ModifiedByID { get; set; }

        public DateTime ModifiedOn { get; set; }

        public int Sequence { get; set; }

        public string SyncItem { get; set; }

        public string SyncSource { get; set; }

        public string Type { get; set; }
    }
}
