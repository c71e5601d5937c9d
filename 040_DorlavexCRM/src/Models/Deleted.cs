using System;
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.CRM.Models
{
    /// <summary>
    /// A record of a deleted item of some Type, kept so the deletion stays visible.
    /// </summary>
    public class Deleted
    {
        /// <summary>
        /// The ID of the user who deleted the item.
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int DeletedByID { get; set; }

        /// <summary>
        /// The moment at which the item was deleted.
        /// </summary>
        public DateTime DeletedOn { get; set; }

        public int ID { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }
    }
}
