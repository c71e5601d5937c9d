/*
 * Holds a named SQL script for a source, with an enabled flag, a Sequence number and an optional
 * staging item template, plus the ID, status, message and submit, start and finish times of a job.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Dorlavex.Master.PostSyncActions.StagingItemTemplates;

namespace Dorlavex.Master.Models
{
    public class SyncScript
    {
        public int ID { get; set; }
        public bool IsEnabled { get; set; }
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string JobID { get; set; }
        public string JobMessage { get; set; }
        public DateTime? JobStart { get; set; }
        public DateTime? JobSubmitted { get; set; }
        public DateTime? JobFinished { get; set; }
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string JobStatus { get; set; }
        public DateTime ModifiedOn { get; set; }
        /// <summary>
        /// Name must be present and may reach 250 characters, while JobID and JobStatus stop at 50.
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(250, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Name { get; set; }
        public int Sequence { get; set; }
        public int SourceID { get; set; }
        public string SQL { get; set; }
        public StagingItemTemplate StagingItemTemplate { get; set; }
    }
}
