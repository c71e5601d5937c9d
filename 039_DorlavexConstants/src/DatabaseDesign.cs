/*
 * Gives the string names for mapping types (date field, dimension, measure, property) and for
 * statement stream types.
 */
namespace Dorlavex.Constants
{
    public static class DatabaseDesign
    {
        public static class MappingTypes
        {
            public const string DATE_FIELD = "DateField";
            public const string DIMENSION = "Dimension";
            public const string MEASURE = "Measure";
            public const string PROPERTY = "Property";
        }

        /// <summary>
        /// ProfitAndLoss, BalanceSheet, Statistical and StatisticalBalance each have a partner with
        /// a "Variance" suffix, e.g. BalanceSheet and BalanceSheetVariance; CashFlow and
        /// TrialBalance have none, and Variance stands alone.
        /// </summary>
        public static class StreamTypes
        {
            public const string PROFIT_AND_LOSS = "ProfitAndLoss";
            public const string PROFIT_AND_LOSS_VARIANCE = "ProfitAndLossVariance";
            public const string BALANCE_SHEET = "BalanceSheet";
            public const string BALANCE_SHEET_VARIANCE = "BalanceSheetVariance";
            public const string CASH_FLOW = "CashFlow";
            public const string TRIAL_BALANCE = "TrialBalance";
            public const string STATISTICAL = "Statistical";
            public const string STATISTICAL_BALANCE = "StatisticalBalance";
            public const string STATISTICAL_BALANCE_VARIANCE = "StatisticalBalanceVariance";
            public const string STATISTICAL_VARIANCE = "StatisticalVariance";
            public const string VARIANCE = "Variance";
        }
    }
}
