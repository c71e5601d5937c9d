/*
 * A web API view of one database, combining build information, build schedule, date span,
 * metadata, owners, size and status into one object. Several setters are internal, so callers
 * outside this assembly can read those values but only code inside it can set them. The rest stay
 * public.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Models;
using System;
using System.Collections.Generic;

namespace Dorlavex.Models.WebApi
{
    /// <summary>
    /// UserDatabaseViewModel extends this shape with per-user default period, ordering and
    /// modification date, so fields added here appear in both.
    /// </summary>
    public class DatabaseViewModel
    {
        public BuildInfoViewModel BuildInfo { get; set; }
        public BuildSchedule BuildSchedule { get; internal set; }
        public string DatabaseType { get; set; }
        public string DisplayName { get; set; }
        public bool HasDefaultRestriction { get; internal set; }
        public int ID { get; set; }
        public Guid GlobalID { get; set; }
        public bool IsAvailable { get; set; }
        public bool IsDesigned { get; set; }
        public DateTime? LastBuilt { get; internal set; }
        public DateTimeOffset? LastVerified { get; internal set; }
        public DateTime? MaxYear { get; internal set; }
        public DatabaseMetadata Metadata { get; internal set; }
        public DateTime? MinYear { get; internal set; }
        public string Name { get; internal set; }
        public DateTime? NextRun { get; internal set; }
        public int NumUsers { get; internal set; }
        /// <summary>
        /// Owners is populated from Owner objects, which OwnerConverters builds from user records.
        /// </summary>
        public IEnumerable<Owner> Owners { get; internal set; }
        public decimal? Size { get; internal set; }
        public string SolutionName { get; set; }
        public string Status { get; internal set; }
        public bool IsSuspended { get; internal set; }
        public int TransactionCount { get; internal set; }
        public string Type { get; set; }
        public string Version { get; internal set; }
    }
}
