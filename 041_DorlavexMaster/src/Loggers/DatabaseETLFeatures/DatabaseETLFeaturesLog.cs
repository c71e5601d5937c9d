/*
 * Holds one database's ETL feature metrics as a flat record that Json.NET turns into one JSON
 * object. DatabaseETLFeaturesLogBuilder fills it and DatabaseETLFeaturesLogger serializes it.
 * Counts default to 0, flags to false and strings to null when the builder step that supplies them
 * is skipped or fails. SyncMetricsCaptureFailed tells readers when the sync counts may be
 * incomplete.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Loggers.DatabaseETLFeatures
{
    public class DatabaseETLFeaturesLog
    {
        public string CodeTypes { get; set; }
        public int DaysToSummarise { get; set; }
        public int DimensionCount { get; set; }
        public int DimensionPropertyCount { get; set; }
        public string DimensionPropertyTypes { get; set; }
        /// <summary>
        /// Json.NET sorts properties by their Order value before writing. This -1 decides where
        /// DisplayName appears among the other properties, so changing it moves the field within
        /// each logged line.
        /// </summary>
        [JsonProperty(Order = -1)]
        public string DisplayName { get; set; }
        public int EnabledSyncScriptsCount { get; set; }
        public int ExpressionTransformedColumnCount { get; set; }
        public bool HasAsBudgetItems { get; set; }
        public bool HasStreamItemWithoutMomentMapping { get; set; }
        public bool HasTransformedColumnExpressionWithFromKeyword { get; set; }
        public bool HasTransformedColumnExpressionWithSelectKeyword { get; set; }
        /// <summary>
        /// -2 is the lowest Order value on the type, so Json.NET writes ID before every other
        /// property. Any line that is read starts with the database identifier.
        /// </summary>
        [JsonProperty(Order = -2)]
        public int ID { get; set; }
        public int IfThenTransformedColumnCount { get; set; }
        public string IncludeAsPropertyValues { get; set; }
        public string IndexingType { get; set; }
        public bool IsRebatesSource { get; set; }
        public string ItemFilterConditions { get; set; }
        public int LastSevenDaysDistinctCustomActionRunsCount { get; set; }
        public int LastSevenDaysDistinctSyncScriptRunsCount { get; set; }
        public int MeasureCount { get; set; }
        public int ParentDimensionCount { get; set; }
        public int PeriodTypeCount { get; set; }
        public int ReferencedItemsCount { get; set; }
        public int ReferencedSourcesCount { get; set; }
        public int ReferencedUserSourcesCount { get; set; }
        public int ReferencedViewsCount { get; set; }
        public string RollingHistoryType { get; set; }
        public int ScalarCount { get; set; }
        /// <summary>
        /// True only when the builder caught an exception while reading sync metrics. The sync
        /// counts before it in the builder's sequence may be filled, and the rest stay 0.
        /// </summary>
        public bool SyncMetricsCaptureFailed { get; set; }
        public int SyncScriptsInReferencedSourcesCount { get; set; }
        public int TotalCSharpCustomActionsCount { get; set; }
        public int TotalItemsCount { get; set; }
        public int TotalJsonSyncCustomActionsCount { get; set; }
        public int TotalSourcesCount { get; set; }
        public int TotalSQLCustomActionsCount { get; set; }
        public int TotalSyncScriptsCount { get; set; }
        public int TransactionPropertyCount { get; set; }
        public string TransactionPropertyTypes { get; set; }
        /// <summary>
        /// StringEnumConverter writes the enum member's name instead of its number. Renaming a
        /// DatabaseType member therefore changes the logged text.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public DatabaseType Type { get; set; }
        public bool UsingABSwap { get; set; }
        public int ViewReferencesCount { get; set; }
        public int ViewsReferencingCRMDatabaseCount { get; set; }
        public int ViewsReferencingItemsFromNonReferencedSourcesCount { get; set; }
        public int ViewsReferencingMasterDatabaseCount { get; set; }
        public int ViewsReferencingNonItemTablesCount { get; set; }
        public int ViewsReferencingRebatesDatabaseCount { get; set; }
    }
}
