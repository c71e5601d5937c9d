/*
 * Entity Framework entity for one saved revision of a sync script: its SQL, the user name and ID
 * behind it, an optional comment and when it changed.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.Sync.Entities
{
    [Table("sync.SyncScriptHistory")]
    public class EFSyncScriptHistory
    {
        public int ID { get; set; }

        public int ScriptID { get; set; }

        public string SQL { get; set; }

        [Required]
        [StringLength(270)]
        public string Username { get; set; }

        public int UserID { get; set; }

        public string Comment { get; set; }

        public DateTime ModifiedOn { get; set; }

        public virtual EFSyncScript SyncScript { get; set; }
    }
}
