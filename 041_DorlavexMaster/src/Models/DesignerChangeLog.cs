/*
 * Describes one entry in a designer change log: who changed something and when, tagged with a type
 * and carrying optional detail objects for a sync view change, a database design change or build
 * metrics. BuildMetrics.From copies four counters from a build log record.
 */
using System;
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.Master.Models
{
    public class DesignerChangeLog
    {
       public string VirtualId { get; set; }

        public DateTime DateTime { get; set; }

        public string ModifiedByUserName { get; set; }

        /// <summary>
        /// Serialised through the global-identifier converter for UserId rather than as a bare
        /// integer.
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int ModifiedByUserId { get; set; }

        public DesignerChangeLogType Type { get; set; }

        public SyncViewChange SyncViewChange { get; set; }

        public DatabaseDesignChange DatabaseDesignChange { get; set; }

        public BuildMetrics BuildMetrics { get; set; }
    }

    public class SyncViewChange
    {
        public string Comment { get; set; }
        public int SyncViewId { get; set; }
        public int SourceId { get; set; }
        public string SyncViewName { get; set; }
        public string SourceName { get; set; }
    }

    public class DatabaseDesignChange
    {
        public string Changes { get; set; }
        public int Version { get; set; }
        public string Comment { get; set; }
    }

    public class BuildMetrics
    {
        public int? BuildTimeSeconds { get; set; }
        public int? TransactionCount { get; set; }
        public int? StreamCount { get; set; }
        public int? DimensionCount { get; set; }

        public static BuildMetrics From(LogBuild logBuild)
        {
            // A missing log gives null metrics rather than an empty object, so callers must handle
            // null.
            if (logBuild == null)
            {
                return null;
            }

            return new BuildMetrics
            {
                BuildTimeSeconds = logBuild.TotalBuildTimeSeconds,
                TransactionCount = logBuild.TransactionCount,
                StreamCount = logBuild.StreamCount,
                DimensionCount = logBuild.DimensionCount
            };
        }
    }
}
