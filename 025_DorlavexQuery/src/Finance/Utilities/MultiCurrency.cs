/*
 * Extension helpers that read multi-currency and equity settings for a query request from the
 * finance statement services, each lookup keyed by the request's database ID. Trial-balance
 * queries have no statement of their own, so their equity dimension and equity names come from the
 * database's default balance sheet. Other queries use the statement that StatementUtilities
 * resolves for the request. HasMultiCurrencyMeasure checks whether any of the query's measures is
 * the currency record's reporting measure.
 */
using System.Collections.Generic;
using Dorlavex.FS.Models;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.QueryModels;
using Dorlavex.FS.Handlers.FinancialCurrency;
using Dorlavex.FS.Handlers.GetAllDetailsForDefaultStatementOfTypeAndDatabaseID;
using Dorlavex.FS.Handlers.GetStatementsByDatabaseID;
using static Dorlavex.QueryModels.FinancialStatement;
using System.Linq;

namespace Dorlavex.Query.Finance.Utilities
{
    public static class MultiCurrency
    {
        public static bool HasMultiCurrencyMeasure(FinancialCurrency financialCurrency, QueryXml queryXml)
        {
            // Custom finance queries carry one measure per financial column; any other query must
            // have exactly one view measure, or Single throws.
            var measures = queryXml.IsFinanceCustom()
                ? queryXml.View.FinancialStatement.Columns.Select((FinancialColumn column) => column.Measure) 
                : new[] { queryXml.View.Measures.Single().Name };

            // With a null currency the target is null, so the result is true only when some
            // measure is itself null.
            return measures.Any(measure => measure == financialCurrency?.ReportingMeasure);
        }

        public static FinancialCurrency GetFinancialCurrency(this IQueryRequest request)
        {
            return request.FinancialStatementService.FinancialCurrencyService.GetFinancialCurrencyByDatabaseID
                .Handle(new GetFinancialCurrencyByDatabaseIDQuery {DatabaseID = request.DatabaseID});
        }

        public static string GetTranslationReserveCode(this FinancialCurrency financialCurrency)
        {
            // Falls back to the localised translation reserve label when the currency is null or
            // its code is empty.
            return string.IsNullOrEmpty(financialCurrency?.TranslationReserveCode)
                ? Language.TranslationReserve
                : financialCurrency.TranslationReserveCode;
        }

        public static string GetEquityDimension(this IQueryRequest request)
        {
            return !request.InputQueryXml.IsTrialBalance()
                ? StatementUtilities.GetStatement(request).TopLevelDimension
                : GetDefaultBalanceSheetStatement(request).TopLevelDimension;
        }

        public static IList<string> GetEquityCodes(this IQueryRequest request)
        {
            // Trial balances take their details from the default balance sheet's ordered detail
            // query rather than from the request's statement.
            var details = !request.InputQueryXml.IsTrialBalance()
                ? StatementUtilities.GetStatement(request).Details
                : request.StatementsService.GetOrderedDetailsForDefaultStatementOfTypeAndDatabaseID.Handle(
                    new GetAllDetailsForDefaultStatementOfTypeAndDatabaseIDQuery
                    {
                        DatabaseID = request.DatabaseID,
                        StatementType = "Balance Sheet"
                    });

            // Keeps only the details flagged as equity and returns their names in source order.
            return details.Where((StatementDetail d) => d.IsEquity).Select((StatementDetail d) => d.Name).ToArray();
        }

        private static Dorlavex.FS.Models.Statement GetDefaultBalanceSheetStatement(IQueryRequest request)
        {
            var statements = request.StatementsService.GetStatementsByDatabaseID.Handle(
                new GetStatementsByDatabaseIDQuery
                {
                    DatabaseID = request.DatabaseID
                });

            // Single throws unless exactly one default statement of type "Balance Sheet" exists
            // for the database.
            return statements.Single((Dorlavex.FS.Models.Statement s) => s.IsDefault && s.Type == "Balance Sheet");
        }

        public static string GetColumnMeasure(this QueryXml.Column column)
        {
            // Prefers the base data point and otherwise takes the first one in the list, which
            // throws when the list is empty.
            var dp = column.DataPointBase ?? column.DataPointList.First();

            return dp.Measure.Name;
        }
    }
}
