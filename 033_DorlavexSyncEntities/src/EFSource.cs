/*
 * Entity Framework entity for a row of sync.Source, the owner of items, log entries, source logs,
 * owners and sync scripts, with name, status, type, notes, hash, and lock and suspend flags. The
 * NotMapped flags classify a source from its Type or Name on access and are not stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.Sync.Entities
{
    [Table("sync.Source")]
    public class EFSource : IProcessableEntity
    {
        /// <summary>
        /// All five child collections start empty so a new source can be filled before saving.
        /// </summary>
        public EFSource()
        {
            Items = new HashSet<EFItem>();
            LogEntries = new HashSet<LogEntry>();
            SourceLogs = new HashSet<EFSourceLog>();
            SourceOwners = new HashSet<SourceOwner>();
            SyncScripts = new HashSet<EFSyncScript>();
        }

        public int ID { get; set; }

        [Required]
        [StringLength(100)]
        public string Name { get; set; }

        public DateTime? LastUpdated { get; set; }

        [StringLength(50)]
        public string Status { get; set; }

        [StringLength(32)]
        public string Type { get; set; }

        [StringLength(2500)]
        public string Notes { get; set; }

        public bool IsLocked { get; set; }

        [StringLength(64)]
        public string SourceHash { get; set; }

        public bool IsSuspended { get; set; }

        [StringLength(20)]
        public string SyncInitiatedBy { get; set; }

        public virtual ICollection<EFItem> Items { get; set; }

        public virtual ICollection<LogEntry> LogEntries { get; set; }

        public virtual ICollection<EFSourceLog> SourceLogs { get; set; }

        public virtual ICollection<SourceOwner> SourceOwners { get; set; }

        public virtual ICollection<EFSyncScript> SyncScripts { get; set; }

        [NotMapped]
        public bool IsUserUploadSource => Type == "UserUpload";
        [NotMapped]
        public bool IsStagingSource => Type == "Staging"; 
        /// <summary>
        /// Prefix check on Name: "User_42" is personal, while "user_42" and "Users" are not; a null
        /// or empty Name is never personal.
        /// </summary>
        [NotMapped]
        public bool IsAPersonalSource => !String.IsNullOrEmpty(Name)
                                         && Name.StartsWith("User_");
        /// <summary>
        /// Whole-name, case-sensitive match against "Shared User Uploads"; null or empty names give
        /// false.
        /// </summary>
        [NotMapped]
        public bool IsTheSharedUserUploadSource => !String.IsNullOrEmpty(Name)
                                                   && String.Equals(Name, "Shared User Uploads");
        [NotMapped]
        public bool IsInternalManagedSource => Type == "InternalManaged";
    }
}
