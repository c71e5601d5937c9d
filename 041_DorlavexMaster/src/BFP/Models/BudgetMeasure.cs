/*
 * JSON shape of a budget measure: a name and an optional global ID, serialized as name and
 * globalid.
 */
using System;
using Newtonsoft.Json;

namespace Dorlavex.Master.BFP.Models
{
    public class BudgetMeasure
    {
        [JsonProperty("name")] public string? Name { get; set; }
        [JsonProperty("globalid")] public Guid? GlobalId { get; set; }
    }
}
