/*
 * Collapses the extra leading levels of multi-currency query results into a smaller table. Amounts
 * are converted row by row with exchange rates, and the conversion differences are posted as
 * translation reserve balances. Each entry point returns its input unchanged unless the request
 * has a multi-currency measure. Otherwise it gathers the equity dimension and codes, the rates
 * into the reporting currency and the translation reserve account, then runs ProcessQuery on each
 * result. ProcessQuery builds a reshaped table, groups raw rows by their remaining level values,
 * writes one row per group, adds or tops up reserve rows, and finally rewrites the query object to
 * match the new table.
 */
using Dorlavex.FS.Models;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.InternalResult;
using Dorlavex.Query.QueryProcessing;
using Dorlavex.QueryModels;
using static Dorlavex.QueryModels.QueryXml;
using Shared.CQS;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Level = Dorlavex.QueryModels.QueryXml.Level;

namespace Dorlavex.Query.Finance.QueryProcessing
{
    public static class MultiCurrency
    {
        /// <summary>
        /// Pairs each level result's query with its table for the generic Process, then rewraps the
        /// output.
        /// </summary>
        internal static IEnumerable<LevelQueryResult> Process(IQueryRequest request, IQueryHandler<QuerySqlRunnerQuery, DataTable> querySqlRunner, IEnumerable<LevelQueryResult> queryResults)
        {
            return Process<DatabaseQuery>(request, querySqlRunner, queryResults.Select(t => (t.Query, t.Result)))
                .Select(t => new LevelQueryResult(t.Item1, t.Item2));
        }

        /// <summary>
        /// Same adapter as above, for additional query results.
        /// </summary>
        internal static IEnumerable<AdditionalQueryResult> Process(IQueryRequest request, IQueryHandler<QuerySqlRunnerQuery, DataTable> querySqlRunner, IEnumerable<AdditionalQueryResult> queryResults)
        {
            return Process<AdditionalQuery>(request, querySqlRunner, queryResults.Select(t => (t.Query, t.Result)))
                .Select(t => new AdditionalQueryResult(t.Item1, t.Item2));
        }

        /// <summary>
        /// The request-wide inputs (currency setup, equity codes, rates, reserve account) are built
        /// once and shared by every query in the sequence.
        /// </summary>
        internal static IEnumerable<(T Query, DataTable Result)> Process<T>(IQueryRequest request, IQueryHandler<QuerySqlRunnerQuery, DataTable> querySqlRunner, IEnumerable<(T Query, DataTable Result)> queryResults)
            where T : DatabaseQuery
        {
            var financialCurrency = Dorlavex.Query.Finance.Utilities.MultiCurrency.GetFinancialCurrency(request);

            if (!Dorlavex.Query.Finance.Utilities.MultiCurrency.HasMultiCurrencyMeasure(financialCurrency, request.InputQueryXml))
            {
                // Nothing is converted and no query object is rewritten on this path.
                return queryResults;
            }

            var equityDimension = request.GetEquityDimension();
            var equityCodes = request.GetEquityCodes();
            var currencyExchangeRates = GetCurrencyExchangeRates(request, financialCurrency);
            // Exactly one entity must come back for the reserve account code, or this throws
            // before any result is processed.
            var translationReserveEntityInfo = GetTranslationReserveEntityInfo(querySqlRunner!, request.DatabaseMetadata, financialCurrency);

            // The projection is deferred, so each query is processed and rewritten only when the
            // returned sequence is enumerated, and again on every further enumeration.
            return queryResults
                .Select(queryResult =>
                {
                    var query = queryResult.Query;

                    // The number of levels the query has ahead of the input query; these are the
                    // levels that get folded away.
                    var addedLevels = request.InputQueryXml.GetPrependedLevels(query.QueryXml).Count();

                    return ProcessQuery(
                        addedLevels,
                        equityDimension,
                        equityCodes,
                        financialCurrency,
                        currencyExchangeRates,
                        translationReserveEntityInfo,
                        request.DatabaseMetadata.Streams,
                        queryResult);
                });
        }

        /// <summary>
        /// Handles a single balance-entity table; unlike Process, the equity dimension and codes
        /// come from the named statement instead of the request.
        /// </summary>
        internal static DataTable ProcessBalEntity(IQueryRequest request, IQueryHandler<QuerySqlRunnerQuery, DataTable> querySqlRunner, BalEntityQuery query, DataTable dataTable)
        {
            var financialCurrency = Dorlavex.Query.Finance.Utilities.MultiCurrency.GetFinancialCurrency(request);

            if (!Dorlavex.Query.Finance.Utilities.MultiCurrency.HasMultiCurrencyMeasure(financialCurrency, request.InputQueryXml))
            {
                return dataTable;
            }

            // Added levels are the view's level surplus over the input query, e.g. a view with 4
            // total levels against an input with 2 gives 2.
            var addedLevels = query.QueryXml.View.GetTotalLevelCount() - request.InputQueryXml.View.GetTotalLevelCount();
            var statement = request.StatementsService!.GetStatementByNameAndDatabaseID.Handle(
                new FS.Handlers.GetStatementByNameAndDatabaseID.GetStatementByNameAndDatabaseIDQuery(query.StatementName, request.DatabaseID));
            var equityDimension = statement.TopLevelDimension;
            // Only statement details flagged as equity count as equity codes for grouping.
            var equityCodes = request.StatementsService!.GetDetailsByStatementID!.Handle(
                new FS.Handlers.GetDetailsByStatementID.GetDetailsByStatementIDQuery(statement.ID))
                .Where(d => d.IsEquity)
                .Select(d => d.Name);
            var currencyExchangeRates = GetCurrencyExchangeRates(request, financialCurrency);
            var translationReserveEntityInfo = GetTranslationReserveEntityInfo(querySqlRunner!, request.DatabaseMetadata, financialCurrency);

            // Only the table is returned, but the query passed in is still rewritten by
            // ProcessQuery.
            return ProcessQuery(addedLevels, equityDimension, equityCodes, financialCurrency, currencyExchangeRates, translationReserveEntityInfo, request.DatabaseMetadata.Streams, (query, dataTable)).Item2;
        }

        /// <summary>
        /// Produces the reshaped table and mutates the query so that its levels, columns and
        /// formatting match that table.
        /// </summary>
        private static (T Query, DataTable Result) ProcessQuery<T>(int addedLevels, string equityDimension, IEnumerable<string> equityCodes, FinancialCurrency financialCurrency, IDictionary<string, ExchangeRate[]> currencyExchangeRates, Dorlavex.Query.Finance.Utilities.EntityInfo translationReserveEntityInfo, IEnumerable<Dorlavex.Database.Metadata.Stream> streams, (T, DataTable) queryResult)
            where T : DatabaseQuery
        {
            var (query, rawDataTable) = queryResult;

            // The returned table has no rows yet; levelColumnNames are the shortened set of level
            // columns that the rows are written to.
            var (dataTable, levelColumnNames, propertyColumnNames, valueColumnNameGroups) = GetDataTable(query, rawDataTable, addedLevels);

            var levelDimensions = GetLevelDimensions(query, addedLevels);
            var valueColumnNameInfo = GetValueColumnNameInfo(streams, query.QueryXml);

            var levelColumnNamesForLadj = Utilities.GetLevelColumnNames(query.Level.GetValueOrDefault());
            var allDimensions = query.QueryXml!.GetDimensions();
            // The equity and local currency dimensions must both appear among the query's
            // dimensions, since their positions pick the raw level columns to read.
            var rawEquityDimensionColumnName = levelColumnNamesForLadj[allDimensions.IndexOf(equityDimension)];
            var rawCurrencyDimensionColumnName = levelColumnNamesForLadj[allDimensions.IndexOf(financialCurrency.LocalDimension)];

            // Keys use the raw level columns after the first addedLevels, so rows that differ only
            // in the folded levels fall into the same group.
            var levelColumnNamesForKeys = levelColumnNamesForLadj.Skip(addedLevels).ToArray();
            var keySelector = Utilities.MakeRowKeySelector(levelColumnNamesForKeys);

            // Each raw row is tagged with whether its equity value is an equity code, the currency
            // mapped from its local dimension value, and that currency's date-sorted rates. An
            // unmapped currency or one with no rates gets an empty rate array, so its conversion
            // uses a rate of 1.
            var rawGroupedRows = rawDataTable!.AsEnumerable()
                .GroupJoin(equityCodes, row => row[rawEquityDimensionColumnName].ToString(), s => s, (row, matches) => (Row: row, IsEquityGroup: matches.Any()))
                .GroupJoin(
                    financialCurrency.DimensionEntityCurrencies,
                    t => t.Row[rawCurrencyDimensionColumnName].ToString(),
                    p => p.Key,
                    (t, matches) => (t.Row, t.IsEquityGroup, Currency: matches.SingleOrDefault().Value))
                .GroupJoin(
                    currencyExchangeRates,
                    t => t.Currency,
                    p => p.Key,
                    (t, matches) => (t.Row, t.IsEquityGroup, t.Currency, ExchangeRates: matches.SingleOrDefault().Value ?? Array.Empty<ExchangeRate>()))
                .GroupBy(t => keySelector(t.Row), t => (Row: t.Row, IsEquityGroup: t.IsEquityGroup, Currency: t.Currency, ExchangeRates: t.ExchangeRates));

            // This is an inner join, so only headers with stream info (end date, split flag) are
            // carried forward as value columns.
            var valueColumnNameInfoWithGroups = valueColumnNameGroups
                .Join(valueColumnNameInfo, g => g.ColumnName, i => i.Name, (g, i) => (g.ColumnName, g.ColumnGroup, IsSplit: i.IsSplit, EndDate: i.EndDate))
                .ToArray();

            var translationReserveEntitiesByDimension = translationReserveEntityInfo.EntitiesByDimension;
            // Reserve amounts are accumulated here across all groups and only written to the table
            // after the loop.
            var translationReserveBalances = CreateRowDictionary();

            foreach (var rawGroup in rawGroupedRows)
            {
                var dimensionValue = rawGroup.Key;
                // Key values come from raw level columns after the folded ones, and they are
                // written by position into the kept level columns. For example, with Level 3 and 1
                // added level, raw levels 2 and 3 fill the table's two level columns.
                var levelColumnNameValues = levelColumnNames.Zip(dimensionValue, (columnName, value) => new Utilities.ColumnValueLevel(columnName, value)).ToArray();
                var firstRow = rawGroup.First().Row;
                // Property values are taken from the group's first raw row only.
                var propertyColumnNameValues = propertyColumnNames.Select(columnName => new Utilities.ColumnValueProperty(columnName, firstRow[columnName])).ToArray();

                // A group counts as equity only if every one of its rows matched an equity code.
                var isEquityGroup =
                    rawGroup.All(r => r.IsEquityGroup);
                var valueColumnNameValues =
                    valueColumnNameInfoWithGroups
                        .Select(g =>
                        {
                            var (columnName, columnGroup, isSplit, endDate) = g;
                            // Conversion applies only to headers repeated in the query (which
                            // yield the -1 and -2 raw columns), in non-equity groups, on streams
                            // that are not BalanceSheetVariance.
                            if (columnGroup.Length > 1 && !isEquityGroup && !isSplit)
                            {
                                var rowCurrencies = rawGroup.Select(r => (Row: r.Row, Currency: r.Currency, ExchangeRates: r.ExchangeRates));
                                var (converted, translationReserve) = GetLocalConvertedValues(financialCurrency.ReportingCurrency, columnName, endDate, rowCurrencies);
                                return (ColumnName: columnName, LocalConverted: converted, TranslationReserve: translationReserve);
                            }
                            // Otherwise the first raw column of the header is summed over the
                            // group's rows, and the reserve is 0.
                            var rows = rawGroup.Select(r => r.Row);
                            var value = GetValue(columnGroup.First(), rows);
                            return (ColumnName: columnName, LocalConverted: value, TranslationReserve: 0d);
                        })
                        .ToArray();

                Utilities.AddDataRow(dataTable!, new Utilities.RowData(
                    levelColumnNameValues,
                    propertyColumnNameValues,
                    valueColumnNameValues.Select(t => new Utilities.ColumnValueMeasure(t.ColumnName, t.LocalConverted))));

                // Groups that are all equity or all in the reporting currency add no reserve
                // balance.
                if (!isEquityGroup && !rawGroup.All(t => t.Currency == financialCurrency.ReportingCurrency))
                {
                    UpdateTranslationReserveBalances(translationReserveEntitiesByDimension, levelDimensions.Zip(dimensionValue, (dimension, value) => new Utilities.LevelValue(dimension, value)), propertyColumnNameValues, valueColumnNameValues.Select(t => new Utilities.ColumnValueMeasure(t.ColumnName, t.TranslationReserve)).ToArray(), translationReserveBalances);
                }
            }

            // The query dimension is read here, before UpdateDatabaseQuery trims the query's
            // levels.
            UpsertTranslationReserveRows(translationReserveEntitiesByDimension, query.QueryXml.View.Dimension, translationReserveBalances, (dataTable, levelColumnNames, propertyColumnNames, valueColumnNameGroups));
            UpdateDatabaseQuery(rawDataTable, addedLevels, query, valueColumnNameGroups);

            return (query, dataTable)!;
        }

        /// <summary>
        /// Rates into the reporting currency are grouped by source currency and sorted by date
        /// ascending. GetLocalConvertedValues relies on that order when it picks the latest rate.
        /// </summary>
        private static IDictionary<string, ExchangeRate[]> GetCurrencyExchangeRates(IQueryRequest request, FinancialCurrency financialCurrency) =>
            request.FinancialStatementService!.ExchangeRateService!.GetExchangeRatesByToCurrency
                .Handle(new FS.Handlers.ExchangeRate.GetExchangeRatesByToCurrencyQuery { ToCurrency = financialCurrency.ReportingCurrency })
                .GroupBy(e => e.FromCurrency)
                .ToDictionary(g => g.Key, g => g.OrderBy(e => e.Date).ToArray());

        private static Dorlavex.Query.Finance.Utilities.EntityInfo GetTranslationReserveEntityInfo(IQueryHandler<QuerySqlRunnerQuery, DataTable> querySqlRunner, Dorlavex.Database.Metadata.DatabaseMetadata databaseMetadata, FinancialCurrency financialCurrency)
        {
            var accountCode = financialCurrency.GetTranslationReserveCode();

            var entityInfo = Dorlavex.Query.Finance.Utilities.EntityUtilities.GetAccountEntityInfo(querySqlRunner!, databaseMetadata, new[] { accountCode }).Single();

            // Child entities whose code is the literal "###" are given the code "Equity"; all
            // other codes are kept.
            return entityInfo with
            {
                ChildDimensionEntities = entityInfo.ChildDimensionEntities
                    .Select(c => c with { Code = c.Code == "###" ? "Equity" : c.Code })
                    .ToArray(),
            };
        }

        private static (
            DataTable DataTable,
            IList<string> LevelColumnNames,
            string[] PropertyColumnNames,
            (string ColumnName, string[] ColumnGroup)[] ValueColumnGroups) GetDataTable(DatabaseQuery query, DataTable rawDataTable, int addedLevels)
        {
            // Raw column names are kept in table order, which UpdateFormatting also relies on to
            // align formatting entries.
            var rawDataTableColumnNames = rawDataTable.Columns.Cast<DataColumn>().ToArray().Select(c => c.ColumnName).ToArray();

            // Convert SelectValues into ColumnName + ColumnGroup
            //
            // e.g.
            //
            //     new[] {"QuantityTXN", "AmountATXN", "AmountTXN", "AmountATXN"}
            // becomes
            //
            //     new[] {
            //         ("QuantityTXN", new[] { "QuantityTXN" }),
            //         ("AmountATXN", new[] { "AmountATXN-1", "AmountATXN-2" }),
            //         ("AmountTXN", new[] { "AmountTXN" }),
            //     }
            var valueColumnNameGroups = query.QueryXml.Columns
                .GroupBy(c => c.Header, (columnName, cs) =>
                {
                    var columns = cs.ToArray();
                    // A header with one column keeps its own name; a repeated header gets numbered
                    // names starting at 1, one per occurrence.
                    return (ColumnName: columnName, ColumnGroup: columns.Length == 1 ? new[] { columnName } : columns.Select((_, i) => $"{columnName}-{i + 1}").ToArray());
                })
                .ToArray();

            var levelColumnNames = Utilities.GetLevelColumnNames(query.Level.GetValueOrDefault());

            var valueColumnNames = valueColumnNameGroups
                .SelectMany(c => c.ColumnGroup)
                .ToArray();

            var measureColumnNames = valueColumnNameGroups
                .Select(c => c.ColumnName)
                .ToArray();

            // Property columns are whatever raw columns are neither level nor raw value columns.
            var propertyColumnNames =
                rawDataTableColumnNames
                    .Except(levelColumnNames)
                    .Except(valueColumnNames)
                    .ToArray();

            var newLevelColumnNames = Utilities.GetLevelColumnNames(query.Level.GetValueOrDefault() - addedLevels);

            // Clone copies the schema only. Level columns absent from the shortened set are
            // dropped, and every raw value column is removed, including a single-column header
            // whose raw name equals its header.
            var dataTable = rawDataTable!.Clone();
            var columnsToRemove = levelColumnNames
                .Except(newLevelColumnNames)
                .Concat(valueColumnNames);
            foreach (var columnName in columnsToRemove)
            {
                dataTable.Columns.Remove(columnName);
            }
            // One double column per distinct header is appended at the end, so measure columns
            // follow the level and property columns.
            var valueColumns = measureColumnNames.Select(n => new DataColumn(n, typeof(double)));
            dataTable.Columns.AddRange(valueColumns.ToArray());

            return (dataTable, newLevelColumnNames, propertyColumnNames, valueColumnNameGroups)!;
        }

        /// <summary>
        /// Drops the folded leading dimensions, leaving one dimension per kept level, in the same
        /// order as the key values.
        /// </summary>
        private static IList<string> GetLevelDimensions(DatabaseQuery query, int addedLevels) =>
            query.QueryXml!.GetDimensions().Skip(addedLevels).ToArray();

        /// <summary>
        /// Takes the first column per header and matches it to a stream by name; headers whose
        /// stream name matches no stream are left out.
        /// </summary>
        private static IEnumerable<(string Name, DateTime EndDate, bool IsSplit)> GetValueColumnNameInfo(IEnumerable<Dorlavex.Database.Metadata.Stream> streams, QueryXml queryXml) =>
            queryXml.Columns
                .GroupBy(c => c.Header, (key, g) => g.First())
                .Join(streams, GetColumnStreamName, s => s.Name, (c, s) =>
                {
                    var endDate = GetColumnMomentEnd(c);
                    var isSplit = s.Type == "BalanceSheetVariance";
                    // The column's end moment is reduced to a date with no time part, for
                    // comparison with rate dates.
                    return (c.Header, new DateTime(endDate.Year, endDate.Month, endDate.Day), isSplit);
                });

        /// <summary>
        /// The stream comes from the first non-null data point, with the base data point checked
        /// last.
        /// </summary>
        private static string GetColumnStreamName(Column column) =>
            column.DataPointList.Concat(new[] { column.DataPointBase }).First(d => d != null).Stream.Name;

        /// <summary>
        /// The end moment comes from the last non-null data point in the same list, so the base
        /// data point wins when present.
        /// </summary>
        private static Moment GetColumnMomentEnd(Column column) =>
            column.DataPointList.Concat(new[] { column.DataPointBase }).Last(d => d != null).MomentEnd;

        private static double GetValue(string columnName, IEnumerable<DataRow> rows) => rows.Sum(r => GetValue(columnName, r));

        /// <summary>
        /// Field&lt;double&gt; requires a non-null value in the column.
        /// </summary>
        private static double GetValue(string columnName, DataRow row) => row.Field<double>(columnName);

        /// <summary>
        /// Returns the summed converted amount and the summed reserve over the group's rows.
        /// </summary>
        private static (double Converted, double TranslationReserve) GetLocalConvertedValues(
            string reportingCurrency,
            string columnName,
            DateTime endDate,
            IEnumerable<(DataRow Row, string Currency, ExchangeRate[] ExchangeRates)> rowWithCurrencies)
        {
            // Compute local amount and translation reserve for each
            // row as a (DataRow, double, double) tuple of row, local
            // amount, and tr amount.
            var localConvertedValuesAndTranslationReserves = rowWithCurrencies
                .Select(t =>
                {
                    var (row, currency, exchangeRates) = t;
                    // The -2 column holds the amount that is converted; in reporting-currency rows
                    // it is used as is, with no reserve.
                    var rptValue = GetValue(columnName + "-2", row);
                    if (currency == reportingCurrency)
                    {
                        return (Converted: rptValue, TranslationReserve: 0d);
                    }
                    // Takes the latest rate dated on or before the end date, which needs the rates
                    // sorted by date; with no such rate the factor is 1.
                    var exchangeRate = exchangeRates.LastOrDefault(r => endDate >= r.Date)?.Rate ?? 1;
                    var local = rptValue * (double)exchangeRate;
                    var effectLocal = GetValue(columnName + "-1", row);
                    // The reserve is the -1 amount minus the converted amount, e.g. -2 value 100
                    // at rate 1.5 gives 150, and a -1 value of 160 leaves a reserve of 10.
                    var diff = effectLocal - local;
                    return (Converted: local, TranslationReserve: diff);
                })
                .ToArray();

            // Sum local amounts and translation reserves separately.
            return (
                Converted: localConvertedValuesAndTranslationReserves.Sum(t => t.Converted),
                TranslationReserve: localConvertedValuesAndTranslationReserves.Sum(t => t.TranslationReserve));
        }

        /// <summary>
        /// Maps a reserve row key to the properties it was first seen with and to running totals
        /// per measure column.
        /// </summary>
        private static IDictionary<Utilities.RowKey, (IList<Utilities.ColumnValueProperty> Properties, IDictionary<string, double> Measures)>
            CreateRowDictionary()
        {
            return new Dictionary<Utilities.RowKey, (IList<Utilities.ColumnValueProperty>, IDictionary<string, double>)>();
        }

        /// <summary>
        /// Adds one group's reserve amounts into the balance for its reserve row key.
        /// </summary>
        private static void UpdateTranslationReserveBalances(
            IDictionary<string, Dorlavex.Query.Finance.Utilities.DimensionEntity> translationReserveEntitiesByDimension,
            IEnumerable<Utilities.LevelValue> levelDimensionValues,
            IList<Utilities.ColumnValueProperty> propertyColumnNameValues,
            IList<Utilities.ColumnValueMeasure> valueColumnNameValues,
            IDictionary<Utilities.RowKey, (IList<Utilities.ColumnValueProperty> Properties, IDictionary<string, double> Measures)> translationReserveBalances)
        {
            // The row key is the same regardless, since we don't
            // need to track what level and dimension the balances
            // came from (because we're going to consolidate like
            // balances into a single account).
            var translationReserveRowKey = GetTranslationReserveRowKey(translationReserveEntitiesByDimension, levelDimensionValues);

            // The first group to reach a key seeds its properties and zeroed totals; later groups
            // with that key only add to the totals.
            if (!translationReserveBalances.ContainsKey(translationReserveRowKey))
            {
                translationReserveBalances[translationReserveRowKey] = (
                    propertyColumnNameValues,
                    valueColumnNameValues.ToDictionary(n => n.ColumnName, _ => 0d));
            }

            var translationReserveValuesByColumn = translationReserveBalances[translationReserveRowKey].Measures;
            foreach (var (columnName, value) in valueColumnNameValues)
            {
                translationReserveValuesByColumn[columnName] += value;
            }
        }

        // Don't use the raw Id.
        //
        // Otherwise, multiple levels with different Ids
        // in a multi-level query generate multiple
        // translation reserve rows for the same account.
        //
        // Translation reserve rows at each level should
        // be consolidated into a single row.
        //
        // For example, a report with ledger `E` x dimension `SBU`
        // x level `{SBU:####}{SBU:####-#}` might have a total translation
        // reserve balance of `-1000`, which is the sum of the `{SBU:####}`
        // and `{SBU:####-#}` levels, but if those are handled independently,
        // it will generate separate rows for each level instead of a single
        // combined row for the entire query, that end up double counting the
        // `EFFECTIVE` balance in the net income reports for the magic
        // balancing account.
        private static Utilities.RowKey GetTranslationReserveRowKey(
            IDictionary<string, Dorlavex.Query.Finance.Utilities.DimensionEntity> translationReserveEntitiesByDimension,
            IEnumerable<Utilities.LevelValue> levelDimensionValues) =>
            new(levelDimensionValues
                .Select(l => translationReserveEntitiesByDimension.TryGetValue(l.Level, out var e) ? e.Code : l.Value));

        /// <summary>
        /// Writes the accumulated reserve balances into the table, adding to a matching row or
        /// creating one per key.
        /// </summary>
        private static void UpsertTranslationReserveRows(
            IDictionary<string, Dorlavex.Query.Finance.Utilities.DimensionEntity> translationReserveEntitiesByDimension,
            string queryDimension,
            IDictionary<Utilities.RowKey, (IList<Utilities.ColumnValueProperty> Properties, IDictionary<string, double> Measures)> translationReserveBalances,
            (DataTable DataTable, IList<string> LevelColumnNames, IList<string> PropertyColumnNames, (string ColumnName, string[] ColumnGroup)[] ValueColumnNameGroups) dataTableProps)
        {
            var (dataTable, levelColumnNames, propertyColumnNames, _) = dataTableProps;

            // If the levels used in the query are dimensional levels,
            // then you'll be able to look up an appropriate column
            // set for the query, otherwise if the level is like
            //
            //     <Level Name="Level1">{0:(YEAR)}{0:(YEAR)}</Level>
            //
            // then the lookup fails and we use the properties collected
            // with the balances instead.

            var isDimensionLevel = translationReserveEntitiesByDimension.TryGetValue(queryDimension, out var translationReserveQueryDimensionEntity);

            foreach (var (translationReserveRowKey, (properties, balances)) in translationReserveBalances)
            {
                // A row matches when its level values, read as strings in column order, equal the
                // key. SingleOrDefault throws if more than one row matches.
                var row = dataTable!.AsEnumerable()
                    .SingleOrDefault(row => new Utilities.RowKey(levelColumnNames.Select(n => row[n].ToString()!)) == translationReserveRowKey);
                if (row == null)
                {
                    // Add a new translation reserve row with properties.
                    var levelColumnNameValues = levelColumnNames.Zip(translationReserveRowKey, (columnName, value) => new Utilities.ColumnValueLevel(columnName, value));
                    // Properties come from the query dimension's reserve entity when the dimension
                    // has one; otherwise the first contributing group's properties are used.
                    var propertyColumnNameValues = isDimensionLevel
                        ? propertyColumnNames.Select(columnName => new Utilities.ColumnValueProperty(columnName, translationReserveQueryDimensionEntity!.PropertiesByName[columnName]))
                        : properties;
                    // New rows start at 0 in every measure column, so the loop below sets the
                    // reserve totals directly.
                    row = Utilities.AddDataRow(dataTable, new Utilities.RowData(
                        levelColumnNameValues,
                        propertyColumnNameValues,
                        dataTableProps.ValueColumnNameGroups.Select(columnGroup => new Utilities.ColumnValueMeasure(columnGroup.ColumnName, 0))));
                }

                // Apply the sum total translation reserve amount for
                // this account.
                foreach (var (columnName, value) in balances)
                {
                    // Balances hold one total per measure column, with 0 for columns that were not
                    // converted, so every measure column must already hold a double.
                    row[columnName] = (double)row[columnName] + value;
                }
            }
        }

        /// <summary>
        /// Makes the query describe the reshaped table: one column per header, formatting trimmed,
        /// and the folded levels removed.
        /// </summary>
        private static void UpdateDatabaseQuery(DataTable rawDataTable, int addedLevels, DatabaseQuery query, (string ColumnName, string[] ColumnGroup)[] valueColumnNameGroups)
        {
            // Remove duplicates.
            //
            // A query can have multiple columns with the same header.
            query.QueryXml!.Columns = query.QueryXml!.Columns.GroupBy(c => c.Header, (k, g) => g.First()).ToList();

            // Drop the formatting of the removed level and value columns.
            UpdateFormatting(rawDataTable, addedLevels, query, valueColumnNameGroups);

            // Re-write the query so we don't get extraneous rows
            // generated for each ledger.  We only want one row
            // per translation reserve account at each level.
            if (addedLevels == 0)
            {
                // With no added levels the table kept all its level columns, so the level setup
                // stays as it is.
                return;
            }
            query.Level -= addedLevels;
            // The first addedLevels view levels are dropped in place; Levels must be a List<Level>
            // for the casts below.
            var levels = query.QueryXml!.View.Levels.Skip(addedLevels).ToArray();
            ((List<Level>)query.QueryXml!.View.Levels).Clear();
            ((List<Level>)query.QueryXml!.View.Levels).AddRange(levels);
        }

        /// <summary>
        /// Removes formatting entries for the dropped level columns and for the second and later
        /// raw columns of each repeated header.
        /// </summary>
        private static void UpdateFormatting(
            DataTable rawDataTable,
            int addedLevels,
            DatabaseQuery query,
            IEnumerable<(string ColumnName, string[] ColumnGroup)> valueColumnNameGroups)
        {
            var rawLevelColumnNames = Utilities.GetLevelColumnNames(query.Level.GetValueOrDefault());
            var newLevelColumnNames = Utilities.GetLevelColumnNames(query.Level.GetValueOrDefault() - addedLevels);
            var levelColumnNamesToRemove = rawLevelColumnNames.Except(newLevelColumnNames);

            // Only the first raw column of each group keeps its formatting entry, e.g.
            // AmountATXN-1 stays and AmountATXN-2 goes.
            var valueColumnNamesToRemove = valueColumnNameGroups.SelectMany(t => t.ColumnGroup.Skip(1));
            var columnNamesToRemove = levelColumnNamesToRemove.Concat(valueColumnNamesToRemove);

            var rawDataTableColumnNames = rawDataTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
            // Formatting entries are paired with raw columns by position, and Zip stops at the
            // shorter of the two lists.
            query.Formatting = query.Formatting
                .Zip(rawDataTableColumnNames, (format, raw) => (Formatting: format, Raw: raw))
                .Where(t => !columnNamesToRemove.Contains(t.Raw))
                .Select(t => t.Formatting)!
                .ToList();
        }
    }
}
