/*
 * Extension methods that read load settings from any IFlattenedLoadConfigData, such as EFItem and
 * EFStagingItemTemplate. Both types therefore classify incremental and snapshot loads the same way
 * and parse the JSON column list alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Dorlavex.Sync.Entities
{
    public static class FlattenedLoadConfigDataExtensions
    {
        /// <summary>
        /// Exact, case-sensitive comparisons: "bykey" matches neither ByKey nor RealTime here.
        /// </summary>
        public static bool IsIncrementalByKeyOrRealTime(this IFlattenedLoadConfigData data)
        {
            return data.IncrementalProcessType == "ByKey" || data.IncrementalProcessType == "RealTime";
        }

        public static bool IsIncrementalByKey(this IFlattenedLoadConfigData data)
        {
            return data.IncrementalProcessType == "ByKey";
        }

        public static bool IsIncrementalByDate(this IFlattenedLoadConfigData data)
        {
            return data.IncrementalProcessType == "ByDate";
        }

        /// <summary>
        /// Any non-blank type counts, so "Other" or "bykey" make this true while every specific
        /// check above is false.
        /// </summary>
        public static bool IsIncremental(this IFlattenedLoadConfigData data)
        {
            return !String.IsNullOrWhiteSpace(data.IncrementalProcessType);
        }

        public static bool IsRealTime(this IFlattenedLoadConfigData data)
        {
            return data.IncrementalProcessType == "RealTime";
        }

        public static bool IsSnapshot(this IFlattenedLoadConfigData data)
        {
            return !String.IsNullOrWhiteSpace(data.SnapshotPeriod);
        }

        /// <summary>
        /// Blank or null JSON gives an empty sequence; otherwise ["Id","Date","Id"] yields Id and
        /// Date. Distinct is case-sensitive, so "Id" and "ID" both stay.
        /// </summary>
        public static IEnumerable<string> GetIncrementalDataColumnNamesAsEnumerable(this IFlattenedLoadConfigData data)
        {
            if (!string.IsNullOrWhiteSpace(data.IncrementalDataColumnNamesJSON))
            {
                // We do use DISTINCT on top of SELECT queries. In the common case these columns are unique. Distinct protects us from weird cases.
                var array = JsonConvert.DeserializeObject<List<string>>(data.IncrementalDataColumnNamesJSON);
                return array.Distinct();
            }
            return Enumerable.Empty<string>();
        }
    }
}
