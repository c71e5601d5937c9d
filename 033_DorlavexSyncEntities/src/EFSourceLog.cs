/*
 * Entity Framework entity for a row of sync.SourceLog, recording one sync run of a source by a
 * user: status, start and optional end, message, warning count, client name, version and host, the
 * sync file key, its item logs and an optional upload session.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.Sync.Entities
{
    [Table("sync.SourceLog")]
    public class EFSourceLog
    {
        /// <summary>
        /// Const so it can feed the StringLength attribute on ClientVersion below; values longer
        /// than 12 characters exceed that limit.
        /// </summary>
        public const int MaxClientVersionLength = 12;
        public EFSourceLog()
        {
            ItemLogs = new HashSet<EFItemLog>();
        }

        public int ID { get; set; }

        public int UserID { get; set; }

        public int SourceID { get; set; }

        [StringLength(50)]
        public string Status { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string Message { get; set; }

        public int? WarningCount { get; set; }

        [StringLength(255)]
        public string ClientName { get; set; }

        [StringLength(MaxClientVersionLength)]
        public string ClientVersion { get; set; }

        [StringLength(255)]
        public string ClientHostname { get; set; }

        [StringLength(128)]
        public string SyncFileKey { get; set; }

        public virtual ICollection<EFItemLog> ItemLogs { get; set; }

        public virtual EFSource Source { get; set; }

        public virtual EFUploadSession UploadSession { get; set; }
    }
}
