/*
 * Ties a user ID and a sync item linking code to a mapped item ID, with a type.
 */
namespace Dorlavex.CRM.Models
{
    public class UserMapping
    {
        public int ID { get; set; }

        public int MappedItemID { get; set; }

        public string SyncItemLinkingCode { get; set; }

        public string Type { get; set; }

        public int UserID { get; set; }
    }
}
