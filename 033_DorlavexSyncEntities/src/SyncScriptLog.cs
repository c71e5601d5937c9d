/*
 * One sync script run: start, end, duration, result and output, tied to its script by
 * SyncScriptID.
 */
namespace Dorlavex.Sync.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("sync.SyncScriptLog")]
    public class SyncScriptLog
    {
        public int ID { get; set; }

        public int SyncScriptID { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public int Duration { get; set; }

        /// <summary>
        /// Result is capped at 250 characters; Output has no limit.
        /// </summary>
        [StringLength(250)]
        public string Result { get; set; }

        public string Output { get; set; }

        public virtual EFSyncScript SyncScript { get; set; }
    }
}
