/*
 * JSON-mapped dimension reference on a budget, holding a name and an optional global ID.
 */
using System;
using Newtonsoft.Json;

namespace Dorlavex.Master.BFP.Models
{
    public class BudgetDimension
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("globalid")]
        public Guid? GlobalId { get; set; }
    }
}
