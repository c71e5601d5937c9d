/*
 * Turns a processed query result into a grid-ready TableResult. Handle first rewrites the result
 * with concatenated properties, then the local Construct does the work in order: build columns
 * from the summary tables and the main table, prepare them, pick a row provider that pages and
 * processes rows for the requested level, add header rows (total, others, average, sum, custom
 * total) and finish the column metadata. The order matters because the column list in `result` is
 * shared by reference with the row processors, the header builders and the post-processing
 * handlers. Cancellation is checked between stages.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Models;
using Dorlavex.Models;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.ColumnFactory;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.ColumnProcessing;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements.CustomColumns;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.HeaderRow;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.HeaderRow.AvgHeader;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.HeaderRow.SumHeader;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.QueryResult;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.RowRepresentation;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.RowsProvider;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueTransformation;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.Query;
using Dorlavex.QueryModels;
using Shared.CQS;
using Shared.Extensions;
using Shared.Sql.Connection;
using Shared.Threading;
using Dorlavex.Query.Finance.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using static Dorlavex.Models.TableResult;
using Link = Dorlavex.Models.TableResult.Link;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing
{
    /// <summary>
    /// Has no fields, so everything a conversion needs comes from the query object passed to
    /// Handle.
    /// </summary>
    public class StandardQueryResultToTableResultConverter : IQueryHandler<StandardQueryResultToTableResultConverterQuery, TableResult>
    {
        /// <summary>
        /// The local functions below capture the locals declared here, so Construct and its helpers
        /// read the rewritten `queryResult`, not `query.QueryResult`.
        /// </summary>
        public TableResult Handle(StandardQueryResultToTableResultConverterQuery query)
        {
            var cancellationToken = query.CancellationToken;
            var dashboardLinkID = query.DashboardLinkID;
            var dashboardLinkName = query.DashboardLinkName;
            var populateRawValues = query.PopulateRawValues;
            // Column descriptions are read from the result before concatenated properties are
            // applied, and are matched to columns by position later on.
            var customColumnDescriptions = query.QueryResult.ColumnDescriptions;


            // Every later step uses this rewritten result for tables and formatting.
            var queryResult = new ApplyConcatenatedPropertiesToQueryResult().Handle(new ApplyConcatenatedPropertiesToQueryResultQuery
            {
                QueryResult = query.QueryResult,
                DatabaseMetadata = query.DatabaseMetadata,
                InputQuery = query.QueryXml
            });

            return Construct();

            // Level key columns are named after level numbers written as strings. They are used to
            // link levels, not shown, so they are skipped when building columns for leveled views.
            bool IsDataColumnALevelKeyColumn(DataColumn col) => Dorlavex.Query.Constants.AllPossibleLevelNumbersAsStrings.Contains(col.ColumnName);

            TableResult Construct()
            {
                var queryXml = query.QueryXml;
                var tableRequest = query.TableRequest;
                var hasFSLicense = query.FinancialStatementDependency.Flags.IsFsLicense;
                var isExport = query.IsExport;
                // A missing table request is replaced by a default one, so the later reads of
                // skip, take, level and the key flags have an object to read.
                tableRequest = tableRequest == null ? new TableRequest() : tableRequest;

                cancellationToken.ThrowIfCancellationRequested();

                var databaseMetadata = query.DatabaseMetadata;

                var result = new TableResult
                {
                    RequestNumber = tableRequest.requestNumber,
                    Skip = tableRequest.skip,
                    Take = tableRequest.take
                };

                // The dimension is null for company, transaction-mode and finance queries.
                // GetDimension uses Single, so it throws unless the metadata has exactly one
                // dimension with that name.
                var dimension = IsDimensionApplicable(queryXml) ? GetDimension(databaseMetadata, queryXml.View.Dimension) : null;
                // `&&` binds tighter than `||`, so any finance query uses code as the key. Other
                // queries need all four conditions: not company, not transaction, a Code property,
                // and no property concatenation.
                bool useCodeAsKey = !queryXml.IsCompany()
                            && !queryXml.IsTransaction()
                            && queryXml.Properties(queryXml.View.Dimension).Contains("Code")
                            && !queryXml.View.ConcatenateProperties || queryXml.IsFinance();
                var dashboardLinked = false;

                var totalLevelCount = queryXml.View.GetTotalLevelCount();

                // Maps each level number to its table: the main table sits under the total level
                // count and each summary under its own Level. Add throws on a duplicate, including
                // a summary whose level equals the total count. Example: with a total count of 3
                // and summaries at levels 1 and 2, the map is {3: Main, 1: summary1, 2: summary2}.
                var levelSpecifiers = new Dictionary<int, DataTable> { { totalLevelCount, queryResult.Main } };
                foreach (var summary in queryResult.Summaries.SummaryResultList)
                {
                    levelSpecifiers.Add(summary.Level, summary.SummaryDataTable);
                }

                // Computed from the unpaged tables, so the count reflects all rows, not the
                // requested page.
                result.TotalRowCount = GetRowCount(queryXml, levelSpecifiers, queryResult);

                IPropertyColumnLinksGenerator propertyColumnLinksGenerator = query.Resources.PropertyColumnLinksGenerator;
                // One factory builds both the summary-level and the main-table columns, so IDs
                // from both sources can be compared for duplicates.
                var queryResultColumnFactory = new QueryResultColumnFactory(queryXml, propertyColumnLinksGenerator);

                if (queryXml.HasLevels())
                {
                    // Levels below the main one are visited in ascending order, so summary
                    // property columns are added to result.Columns before any main-table column.
                    foreach (var entry in levelSpecifiers
                        .Where(x => x.Key < totalLevelCount)
                        .OrderBy(x => x.Key))
                    {
                        // The summary object is looked up again to reach its Formatting list,
                        // which lines up with its table's columns by position.
                        var summaryForThisLevel = queryResult.Summaries.SummaryResultList.FirstOrDefault(x => x.Level == entry.Key); // Here the keys that represent the levels, being ints, have been converted to string to be used as column names
                        foreach (DataColumn column in entry.Value.Columns)
                        {
                            if (!IsDataColumnALevelKeyColumn(column))
                            {
                                var resultColumn = queryResultColumnFactory.CreateColumnFrom(column, databaseMetadata, entry.Key);
                                // Only property columns come from summary tables; measures are
                                // taken from the main table further down.
                                if (resultColumn.IsProperty)
                                {
                                    // The format is chosen by the column's position within its own
                                    // summary table, not within the result.
                                    resultColumn.Format = summaryForThisLevel.Formatting[summaryForThisLevel.SummaryDataTable.Columns.IndexOf(column)];
                                    if (!column.IsTypeDateTime())
                                    {
                                        // Date formats keep their % unchanged; every other format
                                        // has unquoted % escaped.
                                        resultColumn.Format = EscapePercentage(resultColumn.Format);
                                    }

                                    // When several levels share a column ID, the first one seen
                                    // wins, so the lowest level's format is kept.
                                    if (!result.Columns.Any(x => x.ID == resultColumn.ID))
                                    {
                                        result.Columns.Add(resultColumn);
                                    }
                                }
                            }
                        }
                    }
                }

                cancellationToken.ThrowIfCancellationRequested();

                // Holds the last measure column added. In Stream mode it lets a percent-variance
                // or target column attach to the measure just before it.
                Column previous = null;

                // Main-table columns come after any summary columns, so their position in
                // result.Columns follows that order.
                foreach (var column in queryResult.Main.Columns.Cast<DataColumn>())
                {
                    // Without levels every column is kept; with levels the level key columns are
                    // dropped.
                    if (!queryXml.HasLevels() || !IsDataColumnALevelKeyColumn(column))
                    {
                        // For leveled views, main columns are built as belonging to the deepest
                        // level, the total level count.
                        var resultColumn = !queryXml.HasLevels()
                            ? queryResultColumnFactory.CreateColumnFrom(column, databaseMetadata, null)
                            : queryResultColumnFactory.CreateColumnFrom(column, databaseMetadata, totalLevelCount);
                        // A column type from the factory wins; otherwise it is inferred from the
                        // DataColumn.
                        if (resultColumn.DataType == null)
                        {
                            resultColumn.DataType = GetGridColumnType.ForColumn(column, true);
                        }

                        // A non-blank format from the factory wins; otherwise the result's
                        // Formatting entry at the column's ordinal is used.
                        resultColumn.Format = string.IsNullOrWhiteSpace(resultColumn.Format) ? queryResult.Formatting[column.Ordinal] : resultColumn.Format;

                        if (!column.IsTypeDateTime())
                        {
                            resultColumn.Format = EscapePercentage(resultColumn.Format);
                        }

                        // The subtitle is replaced only when the key exists. A key holding null
                        // clears the subtitle.
                        resultColumn.Subtitle = column.ExtendedProperties.ContainsKey("Subtitle") ? column.ExtendedProperties["Subtitle"]?.ToString() : resultColumn.Subtitle;

                        var measureColumn = resultColumn as MeasureColumn;

                        // The Stream-mode rule takes priority over an explicit AppendTo property
                        // on the column.
                        if (queryXml.View.Mode == "Stream" && previous != null && measureColumn != null && measureColumn.IsPercentVarianceOrTarget)
                        {
                            resultColumn.SetAppendTo(previous);
                        }
                        else if (column.ExtendedProperties.ContainsKey("AppendTo"))
                        {
                            resultColumn.SetAppendTo(column.ExtendedProperties["AppendTo"]?.ToString());
                        }

                        if (column.ExtendedProperties.ContainsKey("MomentName"))
                        {
                            resultColumn.SetMomentName(column.ExtendedProperties["MomentName"]?.ToString());
                        }

                        // These flags are only ever set to true here, based on whether the key is
                        // present and whatever its value is.
                        if (column.ExtendedProperties.Contains("Forecast"))
                        {
                            resultColumn.IsForecast = true;
                        }

                        if (column.ExtendedProperties.Contains("IsVariance"))
                        {
                            resultColumn.IsVariance = true;
                        }

                        if (column.ExtendedProperties.Contains("IsVariancePercent"))
                        {
                            resultColumn.IsVariancePercent = true;
                        }

                        // Currently (7.25) the only linked dashboard methods are text columns for dimension nesting views and everything column for
                        // trans views. We exclude other cases, and want to avoid adding it to an unprepared everything column in 7.25 for company views.
                        if (query.Resources.DashboardLinkTemplateGenerator != null && !dashboardLinked)
                        {
                            // The conditions rule out company and finance queries, which are also
                            // two of the cases where `dimension` is left null.
                            var generateLinkToDashboard = dashboardLinkID.HasValue && column.IsTypeText() && !queryXml.IsCompany() && !queryXml.IsTransaction() && !queryXml.IsFinance() && queryXml.Properties(queryXml.View.Dimension).Contains("Code");
                            if (generateLinkToDashboard)
                            {
                                var dashboardLink = query.Resources.DashboardLinkTemplateGenerator.ForIdAndString(dashboardLinkID, dimension.Name);
                                // The dashboard link is inserted ahead of the column's existing
                                // links.
                                AddDashboardLinkToTopOfColumnLinks(resultColumn, new Link { URL = dashboardLink, Name = dashboardLinkName });
                                dashboardLinked = true;
                            }
                        }

                        // With concatenated properties the Code values are joined strings, so a
                        // Code column typed as Number is shown as Text.
                        if (resultColumn.DataType == "Number" && queryXml.View.ConcatenateProperties && resultColumn.Name == "Code")
                        {
                            resultColumn.DataType = "Text";
                        }

                        // `previous` changes only when a measure column is actually added, so a
                        // duplicate measure never becomes the append target.
                        if (!result.Columns.Any(x => x.ID == resultColumn.ID))
                        {
                            result.Columns.Add(resultColumn);
                            if (resultColumn.IsMeasure)
                            {
                                previous = resultColumn;
                            }
                        }
                    }
                }

                cancellationToken.ThrowIfCancellationRequested();

                var skip = tableRequest.skip;
                var take = tableRequest.take;
                // In measure-as-row views each source record becomes one row per measure, so
                // paging is scaled. Example: skip 20 and take 10 with 3 measures become skip 60
                // and take 30.
                if (queryXml.View.MeasureAsRow)
                {
                    skip = skip * queryXml.View.Measures.Count;
                    take = take * queryXml.View.Measures.Count;
                }

                // This snapshot of code columns is taken before PrepareTableResult runs and is
                // handed to the row processors as it stands.
                var codeColumns = new HashSet<Column>(result.PropertyColumns.Where(column => column.IsCode).ToList());
                new PrepareTableResult().Handle(new PrepareTableResultCommand
                {
                    Query = queryXml,
                    Result = result,
                    FinancialStatementsLicence = hasFSLicense,
                    IsExport = isExport
                });
                #region Add Column Descriptions
                // Description i goes to column i after preparation. Columns past the end of the
                // list get null.
                if (customColumnDescriptions != null)
                {
                    foreach (var (column, index) in result.Columns.Select((column, index) => (column, index)))
                    {
                        var columnDescription = index < customColumnDescriptions.Count ? customColumnDescriptions[index] : null;
                        column.ColumnDescription = columnDescription;
                    }
                }

                #endregion

                // Maps each level to a builder of a sorted view of its table. Key 1 is read
                // directly below for level-1 rows.
                var dataView = new CreateLevelToSortedViewBuilderMap().Handle(new CreateLevelToSortedViewBuilderMapQuery
                {
                    Columns = result.Columns,
                    FinancialStatementsLicence = hasFSLicense,
                    LevelToQueryResultTableMap = levelSpecifiers,
                    QueryXml = queryXml
                });

                cancellationToken.ThrowIfCancellationRequested();

                var valueFormatter = query.Resources.ValueFormatter;
                var dbConnection = query.Resources.DBConnection;

                // The main processor formats rows with the view's dimension. Per-level processors
                // are built only when a specific level is requested.
                var mainRowsProcessor = new RowsProcessor(
                    query.Resources.SettingsReader,
                    queryXml,
                    queryResult,
                    databaseMetadata,
                    result,
                    codeColumns,
                    dimension,
                    useCodeAsKey,
                    dbConnection,
                    populateRawValues,
                    cancellationToken,
                    valueFormatter,
                    query.Resources.ConditionalFormatter,
                    query.FinancialStatementDependency);

                // Dimensions are numbered from 1 in query order, and only those with a custom sort
                // order are kept. Example: dimensions [A, B] with a custom order for B only give
                // {2: B's order}. SingleOrDefault throws if two entries share a dimension name.
                var levelToCustomSortOrder = QueryXmlUtils.GetDimensions(queryXml)
                    .Select((l, i) =>
                    (
                        i + 1,
                        query.FinancialStatementDependency.CustomSortOrder.SingleOrDefault(cso => cso.DimensionName == l)?.SortOrder
                    ))
                    .Where(t => t.Item2 != null)
                    .ToDictionary(t => t.Item1, t => t.Item2);

                cancellationToken.ThrowIfCancellationRequested();

                IProcessedRowsProvider rowsProvider;
                // There are three paths. With levels and no requested level, all nested rows are
                // flattened. With a requested level, one level is sliced and paged. Without
                // levels, level 1 is paged.
                if (queryXml.HasLevels() && !tableRequest.level.HasValue)
                {
                    // All levels needed, no need to filter level 1 for levelFilters, provider returns all existing rows
                    var resultSet = new NestedDataSet(dataView);
                    var nestedRows = new FlattenedNestedRows(
                        query.FinancialStatementDependency,
                        levelToCustomSortOrder,
                        queryXml,
                        resultSet.Value);
                    rowsProvider = new NestedFullRowsProvider(queryXml.IsCashFlow(), nestedRows, mainRowsProcessor);
                }
                else
                {
                    RowsProcessor rowsProcessor;
                    IEnumerable<DataRow> rowsForLevel;
                    if (queryXml.HasLevels() && tableRequest.level.HasValue)
                    // Selecting a specific level. (Level 1 or 2)
                    {
                        // Single throws if the requested level has no view builder.
                        var viewBuilderEntry = dataView.Single(kv => kv.Key == tableRequest.level);
                        var currentLevel = viewBuilderEntry.Key;
                        var dataViewBuilder = viewBuilderEntry.Value;
                        // A requested level past the configured Levels count is handled by the
                        // main processor, since its rows are composed as they are.
                        var shouldProcessRows = queryXml.View.Levels.Count >= currentLevel;
                        // Derived column processing has already been applied to the measure horizontal level when its dataTable was built, just compose as is.
                        rowsProcessor = shouldProcessRows ? CreateRowsProcessorFor(currentLevel) : mainRowsProcessor;

                        // Level filters must be set before Build so the built view is already
                        // filtered.
                        dataViewBuilder.SetLevelFilters(tableRequest.levelFilters);
                        rowsProvider = new NestedSliceRowsProvider(
                            new PagedDataRows(
                                query.FinancialStatementDependency,
                                levelToCustomSortOrder,
                                query.QueryXml,
                                query.TableRequest.level.Value,
                                dataViewBuilder.Build().AsEnumerable(),
                                skip,
                                take
                            ),
                            rowsProcessor,
                            queryXml.IsCashFlow(),
                            currentLevel,
                            skip);
                    }
                    else
                    // No level or paging on generic data source, just process all rows.
                    {
                        // Level-1 rows are built once into a list and paged from there.
                        rowsForLevel = dataView[1].Build().AsEnumerable().ToList();
                        rowsProcessor = mainRowsProcessor;
                        // The skip is passed again as alreadySkipped, so the provider knows the
                        // rows start at that offset.
                        rowsProvider = new ProcessedRowsProvider(new PagedDataRows(
                            query.FinancialStatementDependency,
                            levelToCustomSortOrder,
                            query.QueryXml,
                            1,
                            rowsForLevel.AsEnumerable(),
                            skip,
                            take
                        ), rowsProcessor, alreadySkipped: skip);
                    }

                    // Levels are numbered from 1, so level n reads Levels[n - 1]. The processor
                    // differs from the main one only in the dimension of that level.
                    RowsProcessor CreateRowsProcessorFor(int currentLevel)
                    {
                        var levelColumn = queryXml.View.Levels[currentLevel - 1].Name;
                        var levelDimension = GetDimension(databaseMetadata, levelColumn);
                        return new RowsProcessor(
                            query.Resources.SettingsReader,
                            queryXml,
                            queryResult,
                            databaseMetadata,
                            result,
                            codeColumns,
                            levelDimension,
                            useCodeAsKey,
                            dbConnection,
                            populateRawValues,
                            cancellationToken,
                            valueFormatter,
                            query.Resources.ConditionalFormatter,
                            query.FinancialStatementDependency);
                    }
                }

                cancellationToken.ThrowIfCancellationRequested();

                // Rows are produced here, after all column setup, because the processors read
                // result.Columns.
                result.Rows = rowsProvider.ProcessedRows.Value;

                // Enforce flags after custom sorting by adding the required data point
                foreach (var row in rowsProvider.ProcessedRows.DerivedRowsSubset)
                {
                    row.EnforceCharacteristics();
                }

                // "KeysOnly" should have a higher priority than "withKeys"
                if (tableRequest.keysOnly)
                {
                    // Returns early with only keys, skipping header rows and all later column
                    // post-processing.
                    result.Keys = result.Rows.Select(r => r.Key).ToList();
                    result.Rows.Clear();

                    return result;
                }

                // Keys are also included when one page covers every row. Example: skip 0 and take
                // 100 with 50 total rows.
                if (tableRequest.withKeys || (tableRequest.skip == 0 && tableRequest.take >= result.TotalRowCount))
                {
                    result.Keys = result.Rows.Select(r => r.Key).ToList();
                }

                // No header rows for company queries or in Search and Transaction modes.
                var generateHeaderRows = !queryXml.IsCompany() && queryXml.View.Mode != "Search" && queryXml.View.Mode != "Transaction";
                var isCustomView = queryXml.View.Mode == "Custom" && !queryXml.View.Summary;
                var isDynamicRowLimit = queryXml.View.DynamicRowLimit != 0;

                if (generateHeaderRows)
                {
                    // A trial balance gets a total row unless the FS trial balance 2 flag is set.
                    // Otherwise a total row is added unless totals are hidden, the query is
                    // finance, or the view is a non-summary Custom view.
                    if ((queryXml.IsTrialBalance() && !query.FinancialStatementDependency.Flags.IsFSTrialBalance2) || (!queryXml.View.HideTotal && !queryXml.IsFinance() && !isCustomView))
                    {
                        result.HeaderRows.Add(GenerateHeaderRow(queryResult.Total, result.Columns, queryXml, populateRawValues, Dorlavex.MultiLingual.LanguageResources.Language.Total.ToUpper()));
                    }

                    // The "others" row is added only for an unfiltered Pareto view with no dynamic
                    // row limit, and never for finance.
                    if (queryXml.View.ShowPareto && (queryXml.View.Filters == null || queryXml.View.Filters.Count == 0))
                    {
                        if (queryXml.View.DynamicRowLimit == 0 && !queryXml.IsFinance())
                        {
                            result.HeaderRows.Add(GenerateHeaderRow(queryResult.Pareto, result.Columns, queryXml, populateRawValues, Dorlavex.MultiLingual.LanguageResources.Language.Others.ToUpper()));
                        }
                    }

                    if (queryXml.View.AverageRow && !queryXml.IsFinance())
                    {
                        // With a dynamic row limit in Custom mode, the average is computed from
                        // the level-1 rows. Otherwise the precomputed Average table is used.
                        if (isDynamicRowLimit && queryXml.View.Mode == "Custom")
                        {
                            // Calculate Avg column
                            new CalculateAvgHeader().Handle(new HeaderRowCommand
                            {
                                DataRows = dataView[1].Build().AsEnumerable(),
                                HeaderLabel = Dorlavex.MultiLingual.LanguageResources.Language.Average.ToUpper(),
                                Columns = result.Columns,
                                HeaderRows = result.HeaderRows,
                                IsSummaryView = queryXml.View.Summary
                            });
                        }
                        else
                        {
                            result.HeaderRows.Add(GenerateHeaderRow(queryResult.Average, result.Columns, queryXml, populateRawValues, Dorlavex.MultiLingual.LanguageResources.Language.Average.ToUpper()));
                        }
                    }

                    // The sum row is always computed from the built level-1 rows, not from a
                    // result table.
                    if (queryXml.View.ShowSum && !queryXml.IsNesting() && !queryXml.IsFinance())
                    {
                        // Calculate Total column
                        new CalculateSumHeader().Handle(new HeaderRowCommand
                        {
                            DataRows = dataView[1].Build().AsEnumerable(),
                            HeaderLabel = Dorlavex.MultiLingual.LanguageResources.Language.Sum.ToUpper(),
                            Columns = result.Columns,
                            HeaderRows = result.HeaderRows,
                            IsSummaryView = queryXml.View.Summary
                        });
                    }
                }

                // Runs even when generateHeaderRows is false, for non-summary Custom views with
                // totals shown.
                if (isCustomView && !queryXml.View.HideTotal)
                {
                    var calculatedTotalRow = GenerateHeaderRow(queryResult.Total, result.Columns, queryXml, populateRawValues, Dorlavex.MultiLingual.LanguageResources.Language.Total.ToUpper());
                    // The label is the grand total only when no column has a custom calculated
                    // total. Otherwise it is "Summary" with a prefix.
                    var isGrandTotal = result.Columns.All(c => c.CustomCalculatedTotal == ColumnTotalOption.None);
                    new CustomCalculatedTotalHeader().Handle(new CustomTotalHeaderCommand
                    {
                        DataRows = dataView[1].Build().AsEnumerable(),
                        HeaderLabel = isGrandTotal ? Dorlavex.MultiLingual.LanguageResources.Language.Total.ToUpper() : Dorlavex.MultiLingual.LanguageResources.Language.Summary.ToUpper(),
                        Columns = result.Columns,
                        HeaderRows = result.HeaderRows,
                        IsSummaryView = queryXml.View.Summary,
                        CalculatedTotalRow = calculatedTotalRow,
                        AddPrefix = !isGrandTotal,
                        IsLimitRow = isDynamicRowLimit
                    });
                }

                // Sorting information is set after header rows and rows, and uses the final column
                // list.
                new SetColumnSortingInformation().Handle(new PrepareTableResultCommand
                {
                    Query = queryXml,
                    Result = result,
                    FinancialStatementsLicence = hasFSLicense
                });

                // Budget period groups are set on the measure columns using the database metadata.
                new SetBudgetPeriodGroupForMeasureColumns().Handle(new SetBudgetPeriodGroupForMeasureColumnsCommand()
                {
                    Query = queryXml,
                    DatabaseMetadata = databaseMetadata,
                    Result = result
                });

                if (queryXml.IsFinanceCustom())
                {
                    // Hidden custom columns are removed last, after rows and header rows have used
                    // them.
                    new RemoveHiddenCustomColumns().Handle(new RemoveHiddenCustomColumnsCommand
                    {
                        Query = queryXml,
                        Result = result
                    });
                }

                return result;
            }
        }

        /// <summary>
        /// Nesting and finance views count the rows of the lowest-numbered level, so with levels
        /// {1, 2, 3} it is level 1's row count. Other views count the main table. An empty map
        /// gives 0.
        /// </summary>
        internal static int GetRowCount(QueryXml queryXml, Dictionary<int, DataTable> levelToDataTableDictionary, Dorlavex.Query.QueryResult queryResult)
        {
            if (queryXml.IsNesting() || queryXml.IsFinance())
            {
                return levelToDataTableDictionary.Count == 0 ? 0 : levelToDataTableDictionary[levelToDataTableDictionary.Keys.Min()].Rows.Count;
            }

            return queryResult.Main.Rows.Count;
        }

        private static void AddDashboardLinkToTopOfColumnLinks(Column column, Link link) => column.Links.Insert(0, link);

        /// <summary>
        /// The lookbehind allows a match only when every double quote before the % is paired, so
        /// only % outside quoted text is escaped. Example: 0.0% becomes 0.0\%, while "50%" in
        /// quotes stays unchanged.
        /// </summary>
        private static string EscapePercentage(string input)
        {
            var rgx = new Regex("(?<=^([^\"]|\"[^\"]*\")*)%");
            return rgx.Replace(input, "\\%");
        }

        /// <summary>
        /// Get a totals/averages row.
        /// </summary>
        private static Row GenerateHeaderRow(DataTable dataTable, List<Column> columns, QueryXml queryXml, bool populateRawValues, string firstColumnValue = null)
        {
            // An empty table yields a new blank row, so every cell reads as DBNull.
            var totalRow = dataTable.Rows.Count > 0 ? dataTable.Rows[0] : dataTable.NewRow();
            var row = new Row();
            var columnFormatBasedFormatter = new ColumnFormatBasedFormatter();

            foreach (var column in columns)
            {
                // The position in `columns` decides which column gets the label: the one at index
                // 0.
                var columnIndex = columns.IndexOf(column);

                // Columns the table lacks are skipped and get no value in the header row.
                if (totalRow.Table.Columns.Contains(column.ID))
                {
                    // Numeric cells are turned into maximum-precision doubles before they are
                    // formatted.
                    var cellValue = NumericValueToMaximumPrecisionDouble.Transform(column, totalRow[column.ID]);

                    // Share formats and MatrixShare mode format the values as plain numbers, but
                    // only for non-null cells.
                    var calculateShare =
                        (queryXml.View.Format == "Share" || queryXml.View.Mode.EqualsOneOf("MatrixShare")) &&
                        cellValue != null &&
                        cellValue != DBNull.Value;

                    if (populateRawValues)
                    {
                        row.RawValues.Add(column.ID, cellValue);
                    }

                    // Set Total and Others Labels
                    if (columnIndex == 0 && firstColumnValue != null && !queryXml.View.Summary)
                    {
                        row.Values.Add(column.ID, firstColumnValue);
                    }
                    // Pareto and Shares are special cases as they require a different formatting
                    else if (calculateShare)
                    {
                        var numberAsString = cellValue.ToString();
                        // Formatted with "N" and the invariant culture. Example: 1234.5 becomes
                        // "1,234.50". A blank string stays null.
                        row.Values.Add(column.ID, !string.IsNullOrWhiteSpace(numberAsString) ? numberAsString.ToDouble().ToString("N", CultureInfo.InvariantCulture) : null);
                    }
                    else
                    {
                        row.Values.Add(column.ID, CultureInvariantRawValueFormatter.Format(column, cellValue, out _));
                    }

                    // Conditional formatting is not applied to share-formatted cells.
                    if (!calculateShare)
                    {
                        // set any conditional value changes on the row after its been created
                        columnFormatBasedFormatter.Handle(new ValueFormatterCommand
                        {
                            Column = column,
                            Row = row,
                            CellValue = cellValue
                        });
                    }
                }
            }

            // The row type is chosen by comparing the label text. The average and sum labels match
            // neither, so they keep the default type.
            if (firstColumnValue == Dorlavex.MultiLingual.LanguageResources.Language.Total.ToUpper())
            {
                row.HeaderRowType = HeaderRowType.TOTAL;
            }
            else if (firstColumnValue == Dorlavex.MultiLingual.LanguageResources.Language.Others.ToUpper())
            {
                row.HeaderRowType = HeaderRowType.OTHER;
            }

            return row;
        }

        /// <summary>
        /// Throws if zero or more than one dimension has this name.
        /// </summary>
        private static Dimension GetDimension(DatabaseMetadata metadata, string dimensionName) => metadata.Dimensions.Single(d => d.Name == dimensionName);

        /// <summary>
        /// Company queries, Transaction mode and finance queries have no view dimension.
        /// </summary>
        private static bool IsDimensionApplicable(QueryXml queryXml) => !queryXml.IsCompany() && queryXml.View.Mode != "Transaction" && !queryXml.IsFinance();
    }
}
