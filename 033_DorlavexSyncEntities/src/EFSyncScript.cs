/*
 * Entity Framework entity for a sync script on a source: its SQL, enabled flag, sequence, edit
 * time and the state of its last job, with links to its history, logs and staging item templates.
 * As an IJobInfo it names the table where preview results land, built from the script's ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Shared.Extensions;
using Shared.Job;

namespace Dorlavex.Sync.Entities
{
    [Table("sync.SyncScript")]
    public class EFSyncScript : IJobInfo
    {
        public EFSyncScript()
        {
            SyncScriptHistories = new HashSet<EFSyncScriptHistory>();
            SyncScriptLogs = new HashSet<SyncScriptLog>();
        }

        public int ID { get; set; }

        public int SourceID { get; set; }

        [Required]
        [StringLength(250)]
        public string Name { get; set; }

        public string SQL { get; set; }

        public DateTime ModifiedOn { get; set; }

        public bool IsEnabled { get; set; }

        public int Sequence { get; set; }

        [StringLength (50)]
        public string JobID { get; set; }

        public string JobMessage { get; set; }

        public DateTime? JobStart { get; set; }

        [StringLength (50)]
        public string JobStatus { get; set; }

        public DateTime? JobSubmitted { get; set; }

        public DateTime? JobFinished { get; set; }

        public virtual EFSource Source { get; set; }

        public virtual ICollection<EFSyncScriptHistory> SyncScriptHistories { get; set; }

        public virtual ICollection<SyncScriptLog> SyncScriptLogs { get; set; }

        /// <summary>
        /// Not created in the constructor, so on a new script it stays null until assigned or
        /// loaded.
        /// </summary>
        public virtual ICollection<EFStagingItemTemplate> StagingItemTemplate { get; set; }
        [NotMapped]
        public string EscapedResultTableName => ResultTableName.QuoteIdentifier();
        [NotMapped]
        public string JobType => "SyncScript";
        [NotMapped]
        public string ResultSchemaName => "sync";
        /// <summary>
        /// Built from JobType and ID: script 42 gives SyncScript_PreviewResult_42, so the name
        /// depends on ID being set.
        /// </summary>
        [NotMapped]
        public string ResultTableName => $"{JobType}_PreviewResult_{ID}";
    }
}
