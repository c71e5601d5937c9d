/*
 * Entity Framework entity for one operation on a part within an item upload session, recording the
 * part index, operation name, status, start and optional end time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.Sync.Entities
{
    [Table("sync.UploadSessionEvent")]
    public class EFUploadSessionEvent
    {
        public long ID { get; set; }
        public long ItemUploadSessionID { get; set; }

        public int PartIndex { get; set; }

        [Required]
        [StringLength(20)]
        public string Operation { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        [Required]
        [StringLength(20)]
        public string Status { get; set; }

        public virtual EFItemUploadSession ItemUploadSession { get; set; }
    }
}
