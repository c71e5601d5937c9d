/*
 * Defines the JSON shapes for user mappings: each user holds rows, and each row names a mapped
 * item and its linking codes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.Controllers.API.CRM
{
    public class ApiUserMappingModel
    {
        /// <summary>
        /// The converter writes and reads this id in UserId's global-identifier form instead of as
        /// a plain int.
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int UserID { get; set; }
        public string UserName { get; set; }
        public List<UserMappingModelRow> Mappings { get; set; } = new List<UserMappingModelRow>();
    }

    public class UserMappingModelRow
    {
        public List<string> Codes { get; set; } = new List<string>();
        public string Item { get; set; }
        public int? MappedItemID { get; set; }
        public string Source { get; set; }
    }
}
