/*
 * JSON model of one change entry: an integer id, a type string and an untyped list of values.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Dorlavex.Master.Models.Project
{
    public class ChangeLog
    {
        [JsonProperty("id")]
        public int ID { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("values")]
        public List<object> Values { get; set; }
    }
}
