/*
 * Stores one database's identity, type, status and build settings, including the serialised build
 * schedule, job ID, views strategy and last verified and accessed times.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Shared.Models;

namespace Dorlavex.Master.Models
{
    public class Database
    {
        public bool BuildJobCancellationRequested { get; set; }

        /// <summary>
        /// This message is literal text with no {1} placeholder, so it names the limit itself.
        /// </summary>
        [MaxLength(25, ErrorMessage = "BuildJobID cannot exceed 25 characters")]
        public string BuildJobID { get; set; }
        public string BuildName { get; set; }

        public string BuildScheduleJSON { get; set; }

        public int ID { get; set; }

        public Guid GlobalID { get; set; }

        public bool IsFinance { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// LastVerified and LastAccessed are DateTimeOffset while NextRun is DateTime.
        /// </summary>
        public DateTimeOffset? LastVerified { get; set; }

        public DatabaseStatus Status { get; set; }

        [MaxLength(150, ErrorMessage = "Title (DisplayName) cannot exceed 150 characters")]
        public string Title { get; set; }

        public DatabaseType Type { get; set; }

        public bool IsDesigned { get; set; }

        /// <summary>
        /// A fresh Database starts with "No action" rather than null.
        /// </summary>
        public string BuildViewsStrategy { get; set; } = "No action";
        public DateTime? NextRun { get; set; }

        public DateTimeOffset? LastAccessed { get; set; }

        public bool IsSuspended { get; set; }
    }
}
