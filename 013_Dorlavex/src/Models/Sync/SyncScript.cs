/*
 * Entity classes for SQL scripts attached to a sync source and for their run logs, mapped to the
 * sync schema by DorlavexSync. A script points at its source through SourceID. Its staging item
 * templates point back to it through ScriptID.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Models.Sync
{
    //-----------------------------------------------------------------------------------------------------
    // SyncScript
    //-----------------------------------------------------------------------------------------------------
    public class SyncScript
    {
        /// <summary>
        /// Initialises both collections so a new script can take logs and templates without null
        /// checks.
        /// </summary>
        public SyncScript()
        {
            SyncScriptLogs = new HashSet<SyncScriptLog>();
            StagingItemTemplate = new HashSet<StagingItemTemplate>();
        }

        public int ID { get; set; }

        public int SourceID { get; set; }

        public string Name { get; set; }

        public string SQL { get; set; }

        public DateTime ModifiedOn { get; set; }

        public bool IsEnabled { get; set; }

        public int Sequence { get; set; }

        /// <summary>
        /// Job fields describe a submitted job. The dates are nullable, so any of them can be
        /// absent.
        /// </summary>
        public string JobID { get; set; }
        public string JobMessage { get; set; }
        public DateTime? JobStart { get; set; }
        public string JobStatus { get; set; }
        public DateTime? JobSubmitted { get; set; }
        public DateTime? JobFinished { get; set; }

        public virtual Source Source { get; set; }

        public virtual ICollection<SyncScriptLog> SyncScriptLogs { get; set; }
        /// <summary>
        /// A collection despite the singular name. OnModelCreating binds it to
        /// StagingItemTemplate.SyncScript with ScriptID as the key.
        /// </summary>
        public virtual ICollection<StagingItemTemplate> StagingItemTemplate { get; set; }
    }

    //-----------------------------------------------------------------------------------------------------
    // SyncScriptLog
    //-----------------------------------------------------------------------------------------------------
    public class SyncScriptLog
    {
        /// <summary>
        /// One run of a script, linked through SyncScriptID. Start and End are non-nullable, and
        /// Result and Output hold the outcome text.
        /// </summary>
        public int ID { get; set; }

        public int SyncScriptID { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public int Duration { get; set; }

        public string Result { get; set; }

        public string Output { get; set; }

        public virtual SyncScript SyncScript { get; set; }
    }
}
