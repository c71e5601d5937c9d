/*
 * Maps a source property of a sync item to a target property for a mapped item ID, with an
 * optional custom field ID.
 */
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.CRM.Models
{
    public class PropertyMapping
    {
        public int? CustomFieldID { get; set; }

        public int MappedItemID { get; set; }

        public string SyncItemSourceProperty { get; set; }

        public string TargetProperty { get; set; }
    }
}
