/*
 * Entity Framework entity for an issue detail attached to an upload session; the detail is
 * required and limited by DETAIL_MAX_LENGTH.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.Sync.Entities
{
    [Table("sync.UploadSessionIssue")]
    public class EFUploadSessionIssue
    {
        public const int DETAIL_MAX_LENGTH = 128;

        public long ID { get; set; }

        [Required]
        public long UploadSessionID { get; set; }

        [Required]
        [StringLength(DETAIL_MAX_LENGTH)]
        public string Detail { get; set; }

        public virtual EFUploadSession UploadSession { get; set; }
    }
}
