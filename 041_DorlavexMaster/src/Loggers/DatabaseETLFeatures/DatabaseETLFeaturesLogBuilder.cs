/*
 * Collects feature metrics for one database into private fields, then copies them into a new
 * DatabaseETLFeaturesLog. Each With* method writes its own group of fields and returns this same
 * builder, so the calls chain. Because the groups do not overlap, the calls can run in any order.
 * Calling a method twice overwrites its earlier values. Fields that no step sets keep their
 * defaults (0, false, null, or the default DatabaseType). Only the sync step catches exceptions;
 * exceptions thrown by the other generators or by a null argument reach the caller.
 */
using System;
using NLog;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Loggers.DatabaseETLFeatures
{
    public class DatabaseETLFeaturesLogBuilder
    {
        /// <summary>
        /// GetCurrentClassLogger names this logger after the builder class. Captured sync errors
        /// therefore go to a different NLog logger from the JSON feature lines, which use the log
        /// type's name.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Each field stays at its type default until the With* method that owns it runs. Build
        /// copies the fields as they are at the time it is called.
        /// </summary>
        private string _codeTypes;
        private int _cSharpCustomActionsReferencingSyncCount;
        private int _daysToSummarise;
        private int _dimensionCount;
        private int _dimensionPropertyCount;
        private string _dimensionPropertyTypes;
        private string _displayName;
        private int _enabledSyncScriptsCount;
        private int _expressionTransformedColumnCount;
        private bool _hasAsBudgetItems;
        private bool _hasStreamItemWithoutMomentMapping;
        private bool _hasTransformedColumnExpressionWithFromKeyword;
        private bool _hasTransformedColumnExpressionWithSelectKeyword;
        private int _id;
        private int _ifThenTransformedColumnCount;
        private string _includeAsPropertyValues;
        private string _indexingType;
        private bool _isRebatesSource;
        private string _itemFilterConditions;
        private int _lastSevenDaysDistinctCustomActionRunsCount;
        private int _lastSevenDaysDistinctSyncScriptRunsCount;
        private int _measureCount;
        private int _parentDimensionCount;
        private int _periodTypeCount;
        private int _referencedItemsCount;
        private int _referencedSourcesCount;
        private int _referencedUserSourcesCount;
        private int _referencedViewsCount;
        private string _rollingHistoryType;
        private int _scalarCount;
        private int _sqlCustomActionsReferencingSyncCount;
        private bool _syncMetricsCaptureFailed;
        private int _syncScriptsInReferencedSourcesCount;
        private int _totalCSharpCustomActionsCount;
        private int _totalItemsCount;
        private int _totalJsonSyncCustomActionsCount;
        private int _totalSourcesCount;
        private int _totalSQLCustomActionsCount;
        private int _totalSyncScriptsCount;
        private int _transactionPropertyCount;
        private string _transactionPropertyTypes;
        private DatabaseType _type;
        private bool _usingABSwap;
        private int _viewReferencesCount;
        private int _viewsReferencingCRMDatabaseCount;
        private int _viewsReferencingItemsFromNonReferencedSourcesCount;
        private int _viewsReferencingMasterDatabaseCount;
        private int _viewsReferencingNonItemTablesCount;
        private int _viewsReferencingRebatesDatabaseCount;

        /// <summary>
        /// Creates a fresh log object on every call from the current field values. Calling Build
        /// twice gives two independent objects, and later With* calls do not change a log already
        /// built.
        /// </summary>
        public DatabaseETLFeaturesLog Build()
        {
            return new DatabaseETLFeaturesLog
            {
                CodeTypes = _codeTypes,
                DaysToSummarise = _daysToSummarise,
                DimensionCount = _dimensionCount,
                DimensionPropertyCount = _dimensionPropertyCount,
                DimensionPropertyTypes = _dimensionPropertyTypes,
                DisplayName = _displayName,
                EnabledSyncScriptsCount = _enabledSyncScriptsCount,
                ExpressionTransformedColumnCount = _expressionTransformedColumnCount,
                HasAsBudgetItems = _hasAsBudgetItems,
                HasStreamItemWithoutMomentMapping = _hasStreamItemWithoutMomentMapping,
                HasTransformedColumnExpressionWithFromKeyword = _hasTransformedColumnExpressionWithFromKeyword,
                HasTransformedColumnExpressionWithSelectKeyword = _hasTransformedColumnExpressionWithSelectKeyword,
                ID = _id,
                IfThenTransformedColumnCount = _ifThenTransformedColumnCount,
                IncludeAsPropertyValues = _includeAsPropertyValues,
                IndexingType = _indexingType,
                IsRebatesSource = _isRebatesSource,
                ItemFilterConditions = _itemFilterConditions,
                LastSevenDaysDistinctCustomActionRunsCount = _lastSevenDaysDistinctCustomActionRunsCount,
                LastSevenDaysDistinctSyncScriptRunsCount = _lastSevenDaysDistinctSyncScriptRunsCount,
                MeasureCount = _measureCount,
                ParentDimensionCount = _parentDimensionCount,
                PeriodTypeCount = _periodTypeCount,
                ReferencedItemsCount = _referencedItemsCount,
                ReferencedSourcesCount = _referencedSourcesCount,
                ReferencedUserSourcesCount = _referencedUserSourcesCount,
                ReferencedViewsCount = _referencedViewsCount,
                RollingHistoryType = _rollingHistoryType,
                ScalarCount = _scalarCount,
                SyncMetricsCaptureFailed = _syncMetricsCaptureFailed,
                SyncScriptsInReferencedSourcesCount = _syncScriptsInReferencedSourcesCount,
                TotalCSharpCustomActionsCount = _totalCSharpCustomActionsCount,
                TotalItemsCount = _totalItemsCount,
                TotalJsonSyncCustomActionsCount = _totalJsonSyncCustomActionsCount,
                TotalSQLCustomActionsCount = _totalSQLCustomActionsCount,
                TotalSourcesCount = _totalSourcesCount,
                TotalSyncScriptsCount = _totalSyncScriptsCount,
                TransactionPropertyCount = _transactionPropertyCount,
                TransactionPropertyTypes = _transactionPropertyTypes,
                Type = _type,
                UsingABSwap = _usingABSwap,
                ViewReferencesCount = _viewReferencesCount,
                ViewsReferencingCRMDatabaseCount = _viewsReferencingCRMDatabaseCount,
                ViewsReferencingItemsFromNonReferencedSourcesCount = _viewsReferencingItemsFromNonReferencedSourcesCount,
                ViewsReferencingMasterDatabaseCount = _viewsReferencingMasterDatabaseCount,
                ViewsReferencingNonItemTablesCount = _viewsReferencingNonItemTablesCount,
                ViewsReferencingRebatesDatabaseCount = _viewsReferencingRebatesDatabaseCount
            };
        }

        /// <summary>
        /// Reads four custom-action counts from the generator, one call per count. The generator
        /// must not be null, and any exception it throws is not caught here.
        /// </summary>
        public DatabaseETLFeaturesLogBuilder WithCustomActionsMetrics(
            ICustomActionsMetricsGenerator customActionsMetricsGenerator)
        {
            _lastSevenDaysDistinctCustomActionRunsCount =
                customActionsMetricsGenerator.GetLastSevenDaysDistinctCustomActionRunsCount();
            _totalCSharpCustomActionsCount = customActionsMetricsGenerator.GetTotalCSharpCustomActionsCount();
            _totalJsonSyncCustomActionsCount = customActionsMetricsGenerator.GetTotalJsonSyncCustomActionsCount();
            _totalSQLCustomActionsCount = customActionsMetricsGenerator.GetTotalSQLCustomActionsCount();

            return this;
        }

        /// <summary>
        /// Copies every design-level metric from the generator, including counts, flags and
        /// descriptive strings. Unlike the sync step there is no try block, so a failing getter
        /// aborts the whole chain in CreateLog and nothing is logged.
        /// </summary>
        public DatabaseETLFeaturesLogBuilder WithDesignMetrics(IDesignMetricsGenerator designMetricsGenerator)
        {
            _codeTypes = designMetricsGenerator.GetCodeTypes();
            _daysToSummarise = designMetricsGenerator.GetDaysToSummarise();
            _dimensionCount = designMetricsGenerator.GetDimensionCount();
            _dimensionPropertyCount = designMetricsGenerator.GetDimensionPropertyCount();
            _dimensionPropertyTypes = designMetricsGenerator.GetDimensionPropertyTypes();
            _expressionTransformedColumnCount = designMetricsGenerator.GetExpressionTransformedColumnCount();
            _hasAsBudgetItems = designMetricsGenerator.GetHasAsBudgetItems();
            _hasStreamItemWithoutMomentMapping = designMetricsGenerator.GetHasStreamItemWithoutMomentMapping();
            _hasTransformedColumnExpressionWithFromKeyword =
                designMetricsGenerator.GetHasTransformedColumnExpressionWithFromKeyword();
            _hasTransformedColumnExpressionWithSelectKeyword =
                designMetricsGenerator.GetHasTransformedColumnExpressionWithSelectKeyword();
            _ifThenTransformedColumnCount = designMetricsGenerator.GetIfThenTransformedColumnCount();
            _includeAsPropertyValues = designMetricsGenerator.GetIncludeAsPropertyValues();
            _indexingType = designMetricsGenerator.GetIndexingType();
            _itemFilterConditions = designMetricsGenerator.GetItemFilterConditions();
            _measureCount = designMetricsGenerator.GetMeasureCount();
            _parentDimensionCount = designMetricsGenerator.GetParentDimensionCount();
            _periodTypeCount = designMetricsGenerator.GetPeriodTypeCount();
            _rollingHistoryType = designMetricsGenerator.GetRollingHistoryType();
            _scalarCount = designMetricsGenerator.GetScalarCount();
            _transactionPropertyCount = designMetricsGenerator.GetTransactionPropertyCount();
            _transactionPropertyTypes = designMetricsGenerator.GetTransactionPropertyTypes();

            return this;
        }

        /// <summary>
        /// Reads the sync-related counts. This is the only step that tolerates failure, so a broken
        /// sync read still produces a log line.
        /// </summary>
        public DatabaseETLFeaturesLogBuilder WithDesignSyncMetrics(IDesignSyncMetricsGenerator designSyncMetricsGenerator)
        {
            // Assignments run one after another. If, for example, GetReferencedSourcesCount
            // throws, the enabled-scripts, seven-day runs and referenced-items counts are already
            // stored. Every count after it keeps its earlier value, which is 0 on a new builder.
            try
            {
                _enabledSyncScriptsCount = designSyncMetricsGenerator.GetEnabledSyncScriptsCount();
                _lastSevenDaysDistinctSyncScriptRunsCount =
                    designSyncMetricsGenerator.GetLastSevenDaysDistinctSyncScriptRunsCount();
                _referencedItemsCount = designSyncMetricsGenerator.GetReferencedItemsCount();
                _referencedSourcesCount = designSyncMetricsGenerator.GetReferencedSourcesCount();
                _referencedUserSourcesCount = designSyncMetricsGenerator.GetReferencedUserSourcesCount();
                _referencedViewsCount = designSyncMetricsGenerator.GetReferencedViewsCount();
                _syncScriptsInReferencedSourcesCount =
                    designSyncMetricsGenerator.GetSyncScriptsInReferencedSourcesCount();
                _totalItemsCount = designSyncMetricsGenerator.GetTotalItemsCount();
                _totalSourcesCount = designSyncMetricsGenerator.GetTotalSourcesCount();
                _totalSyncScriptsCount = designSyncMetricsGenerator.GetTotalSyncScriptsCount();
                _viewReferencesCount = designSyncMetricsGenerator.GetViewReferencesCount();
                _viewsReferencingCRMDatabaseCount = designSyncMetricsGenerator.GetViewsReferencingCRMDatabaseCount();
                _viewsReferencingItemsFromNonReferencedSourcesCount =
                    designSyncMetricsGenerator.GetViewsReferencingItemsFromNonReferencedSourcesCount();
                _viewsReferencingMasterDatabaseCount =
                    designSyncMetricsGenerator.GetViewsReferencingMasterDatabaseCount();
                _viewsReferencingNonItemTablesCount = designSyncMetricsGenerator.GetViewsReferencingNonItemTablesCount();
                _viewsReferencingRebatesDatabaseCount =
                    designSyncMetricsGenerator.GetViewsReferencingRebatesDatabaseCount();
            }
            catch (Exception e)
            {
                // Once set, the flag is never cleared, even if a later call to this method
                // succeeds.
                _syncMetricsCaptureFailed = true;
                // The exception is logged and then swallowed. Execution falls through to return
                // this, so the chain continues to Build.
                Logger.Error(e);
            }

            return this;
        }

        /// <summary>
        /// Stores a value the caller already worked out. In DatabaseETLFeaturesLogger it comes from
        /// the getIsRebatesSource delegate called with the database ID.
        /// </summary>
        public DatabaseETLFeaturesLogBuilder WithIsRebatesSource(bool isRebatesSource)
        {
            _isRebatesSource = isRebatesSource;

            return this;
        }

        /// <summary>
        /// Title becomes DisplayName, and ID and Type are copied unchanged. The database argument
        /// is dereferenced directly, so passing null throws here.
        /// </summary>
        public DatabaseETLFeaturesLogBuilder WithModel(Models.Database database)
        {
            _displayName = database.Title;
            _id = database.ID;
            _type = database.Type;

            return this;
        }

        /// <summary>
        /// Stores the A/B swap flag as passed. The builder does no lookup of its own.
        /// </summary>
        public DatabaseETLFeaturesLogBuilder WithUsingABSwap(bool value)
        {
            _usingABSwap = value;

            return this;
        }
    }
}
