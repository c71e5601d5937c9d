/*
 * Entity Framework entity for a row of sync.LogEntry: a timed message for one source, with a
 * required severity of up to 32 characters and free-form detail.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.Sync.Entities
{
    [Table("sync.LogEntry")]
    public class LogEntry
    {
        public int ID { get; set; }

        public int SourceID { get; set; }

        public DateTime Time { get; set; }

        [Required]
        [StringLength(32)]
        public string Severity { get; set; }

        public string Detail { get; set; }

        public virtual EFSource Source { get; set; }
    }
}
