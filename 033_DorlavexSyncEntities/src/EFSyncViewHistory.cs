/*
 * Entity Framework entity for one saved revision of an item's view SQL, keyed by SyncViewID, with
 * the user name and ID, an optional comment and the change time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.Sync.Entities
{
    [Table("sync.SyncViewHistory")]
    public class EFSyncViewHistory
    {
        public int ID { get; set; }

        public int SyncViewID { get; set; }

        public string SQL { get; set; }

        [Required]
        [StringLength(270)]
        public string Username { get; set; }

        public int UserID { get; set; }

        public string Comment { get; set; }

        public DateTime ModifiedOn { get; set; }

        public virtual EFItem Item { get; set; }
    }
}
