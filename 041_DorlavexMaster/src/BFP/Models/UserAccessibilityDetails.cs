/*
 * JSON-mapped flag saying whether the current user can access a budget.
 */
using Newtonsoft.Json;

namespace Dorlavex.Master.BFP.Models
{
    public class UserAccessibilityDetails
    {
        [JsonProperty("isAccessible")]
        public bool IsAccessible { get; set; }
    }
}
