/*
 * A saved favourite as sent over the web API, carrying its database, folders, flags, owner and
 * last modification time.
 */
using Newtonsoft.Json;
using Dorlavex.Identity;
using System;
using System.Collections.Generic;

namespace Dorlavex.Models.WebApi
{
    public class Favourite
    {
        public int DatabaseID { get; set; }
        public string Description { get; set; }
        public List<string> Folders { get; set; }
        public bool HasComments { get; set; }
        public bool HasExternalLink { get; set; }
        public int ID { get; set; }
        public bool IsAlert { get; set; }
        public bool IsAvailable { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// The owner ID is stored as int? but goes through
        /// GlobalIdentifierNullableConverter&lt;UserId&gt; when Newtonsoft.Json reads or writes it.
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierNullableConverter<UserId>))]
        public int? OwnerID { get; set; }

        public string SolutionName { get; set; }

        public DateTime ModifiedOn { get; set; }
    }
}
