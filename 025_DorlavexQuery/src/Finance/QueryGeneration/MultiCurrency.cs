/*
 * Adapts finance database queries to the request's financial currency when HasMultiCurrencyMeasure
 * accepts the input query, and otherwise leaves them untouched. Each query gets the equity
 * dimension and the local currency dimension prepended as levels when missing, its Level
 * recomputed, and each column on the reporting measure split into a reporting and a local column.
 * Process takes the equity dimension from the request, while ProcessBalEntity takes it from the
 * top-level dimension of the statement the query names.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Dorlavex.FS.Models;
using Dorlavex.Query.InternalResult;
using Dorlavex.Query.Extensions;
using Dorlavex.QueryModels;
using static Dorlavex.Query.Finance.Utilities.MultiCurrency;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.QueryProcessing.Finance.Handlers;

namespace Dorlavex.Query.Finance.QueryGeneration
{
    public static class MultiCurrency
    {
        public static void Process(IQueryRequest request, IEnumerable<DatabaseQuery> queries)
        {
            var financialCurrency = request.GetFinancialCurrency();
            if (!HasMultiCurrencyMeasure(financialCurrency, request.InputQueryXml)) 
                return;

            var equityDimension = request.GetEquityDimension();
            var currencyDimension = financialCurrency.LocalDimension;
            foreach (var query in queries)
            {
                UpdateLevels(equityDimension, currencyDimension, query);
                UpdateColumns(financialCurrency, query.QueryXml);
            }
        }

        public static void ProcessBalEntity(IQueryRequest request, BalEntityQuery query)
        {
            var financialCurrency = request.GetFinancialCurrency();
            if (!HasMultiCurrencyMeasure(financialCurrency, request.InputQueryXml)) 
                return;

            var statement = request.StatementsService.GetStatementByNameAndDatabaseID.Handle(new Dorlavex.FS.Handlers.GetStatementByNameAndDatabaseID.GetStatementByNameAndDatabaseIDQuery(query.StatementName, request.DatabaseID));
            var equityDimension = statement.TopLevelDimension;
            var currencyDimension = financialCurrency.LocalDimension;
            UpdateLevels(equityDimension, currencyDimension, query);
            UpdateColumns(financialCurrency, query.QueryXml);
        }

        private static void UpdateLevels(string equityDimension, string currencyDimension, DatabaseQuery query)
        {
            query.QueryXml.PrependIfNotExistLevels(new[] { equityDimension, currencyDimension });
            // Same rule as QueryGenerator, parent level count plus one, so prepended levels raise
            // it: one parent level plus two prepended gives 4.
            query.Level = query.QueryXml.View.Levels.Count + 1;
        }

        private static void UpdateColumns(FinancialCurrency financialCurrency, QueryXml queryXml)
        {
            // Order is kept and each matching column expands where it stands: [R, X] with R on the
            // reporting measure becomes [R reporting, R local, X].
            var columns = queryXml.Columns
                .SelectMany(column =>
                {
                    var currentMeasure = column.GetColumnMeasure();
                    if (financialCurrency.ReportingMeasure != currentMeasure)
                    {
                        return new[] {column};
                    }

                    var reportingColumn = column.With(financialCurrency.ReportingMeasure);
                    var localColumn = column.With(financialCurrency.LocalMeasure);

                    return new[] { reportingColumn, localColumn };
                })
                .ToArray();

            // Rebuilt in place, so the query keeps its own Columns list object.
            queryXml.Columns.Clear();
            queryXml.Columns.AddRange(columns);
        }

        private static QueryXml.Column With(this QueryXml.Column column, string measure)
        {
            // The source column stays unchanged; in the clone, the data point list and the base
            // data point, when present, all get the given measure.
            var clonedColumn = column.Clone();
            foreach (var dataPoint in clonedColumn.DataPointList.Concat(new[] { clonedColumn.DataPointBase }).Where(d => d != null))
            {
                dataPoint.Measure = new QueryXml.Measure(measure);
            }
            return clonedColumn;
        }

        private static QueryXml.Column Clone(this QueryXml.Column column)
        {
            // Deep copy by a Json.NET round trip; members Json.NET does not serialize are not
            // carried over.
            return JsonConvert.DeserializeObject<QueryXml.Column>(
                JsonConvert.SerializeObject(column)
            );
        }
    }
}
