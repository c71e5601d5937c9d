/*
 * Dashboard summary for the API. The lists have no initializer and stay null unless filled.
 * OwnerID may be null and uses the nullable UserId converter. Unlike ApiFavourite, HasExternalLink
 * is a stored flag, not derived.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.Models.WebApi
{
    public class Dashboard
    {
        public List<int> DatabaseIDs { get; set; }
        public string Description { get; set; }
        public List<string> Folders { get; set; }
        public bool HasComments { get; set; }
        public int ID { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string Name { get; set; }
        [JsonConverter(typeof(GlobalIdentifierNullableConverter<UserId>))]
        public int? OwnerID { get; set; }
        public string SolutionName { get; set; }
        public bool HasExternalLink { get; set; }
    }
}
