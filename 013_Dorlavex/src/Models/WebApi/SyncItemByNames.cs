/*
 * Names a sync item and its source. Validation rejects either name when it is null, empty or
 * whitespace.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Models.WebApi
{
    public class SyncItemByNames : WebApiObject
    {
        [Required(AllowEmptyStrings = false)]
        public string SyncItemName { get; set; }

        [Required(AllowEmptyStrings = false)]
        public string SyncSourceName { get; set; }
    }
}
