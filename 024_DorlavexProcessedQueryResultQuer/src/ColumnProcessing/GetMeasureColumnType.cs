/*
 * Classifies a measure column as plain, plain variance, percentage variance, percentage or target
 * percent. When the query defines the column, it is a variance only if both its base and variance
 * data points are set, and a percentage variance if its percentage flag is on. Otherwise the raw
 * column name is matched against marker strings, with one set of markers for finance queries and
 * another for all other queries. A name that matches no marker stays plain.
 */
using static Dorlavex.Models.TableResult.MeasureColumn;
using Dorlavex.QueryModels;
using Shared.CQS;
using System.Linq;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.ColumnProcessing
{
    internal class GetMeasureColumnType : IQueryHandler<GetMeasureColumnTypeQuery, MeasureColumnType>
    {
        public static string PERCENT_VARIANCE_WITH_PLACEHOLDERS = "% ~~Variance~~";
        public static string TARGET_PERCENT_WITH_PLACEHOLDERS = "~~Target~~ %";
        public static string VARIANCE_WITH_PLACEHOLDERS = "~~Variance~~";

        public static string VARIANCE_WITH_PLACEHOLDERS_FINANCE_QUERY = "Δ ";
        private static string PERCENT_CONTRIBUTION_FINANCE_QUERY = "% Cont.";
        private static string PERCENT_REVENUE_FINANCE_QUERY = "% Rev.";
        private static string PERCENT_VARIANCE_WITH_PLACEHOLDERS_FINANCE_QUERY = "~~Variance %~~";

        public MeasureColumnType Handle(GetMeasureColumnTypeQuery query)
        {
            var measureColumnType = MeasureColumnType.Plain;

            if (query.ColumnFromQuery != null)
            {
                if (query.ColumnFromQuery.DataPointBase != null && query.ColumnFromQuery.DataPointVariance != null)
                {
                    measureColumnType = query.ColumnFromQuery.PercentageVariance ? MeasureColumnType.PercentageVariance : MeasureColumnType.PlainVariance;
                }
            }
            else if (query.QueryXml.IsFinance())
            {
                // Finance column names can carry group prefixes separated by '|', so only the last
                // segment is tested; for example, "Actual|Δ Budget" is tested as "Δ Budget".
                var columnNameWithoutGroup = query.RawColumn.ColumnName.Split(new[] { "|" },
                    System.StringSplitOptions.RemoveEmptyEntries).Last();

                if (columnNameWithoutGroup.EndsWith(PERCENT_VARIANCE_WITH_PLACEHOLDERS_FINANCE_QUERY))
                {
                    measureColumnType = MeasureColumnType.PercentageVariance;
                }
                else if (columnNameWithoutGroup.StartsWith(VARIANCE_WITH_PLACEHOLDERS_FINANCE_QUERY))
                {
                    // On a custom finance statement, a "Δ " name that equals one of the
                    // statement's column headings stays plain.
                    if (!query.QueryXml.IsFinanceCustom() ||
                        !query.QueryXml.View.FinancialStatement.Columns.Exists(c => c.Heading == columnNameWithoutGroup))
                    {
                        measureColumnType = MeasureColumnType.PlainVariance;
                    }
                }
                else if (columnNameWithoutGroup.StartsWith(PERCENT_CONTRIBUTION_FINANCE_QUERY) || columnNameWithoutGroup.StartsWith(PERCENT_REVENUE_FINANCE_QUERY))
                {
                    measureColumnType = MeasureColumnType.Percentage;
                }
            }
            else
            {
                var columnName = query.RawColumn.ColumnName;

                // The percent-variance marker contains the variance marker, so it must be tested
                // first; otherwise every percent variance would be classed as a plain variance.
                if (columnName.Contains(PERCENT_VARIANCE_WITH_PLACEHOLDERS))
                {
                    measureColumnType = MeasureColumnType.PercentageVariance;
                }
                else if (columnName.Contains(VARIANCE_WITH_PLACEHOLDERS))
                {
                    measureColumnType = MeasureColumnType.PlainVariance;
                }
                else if (columnName.Contains(TARGET_PERCENT_WITH_PLACEHOLDERS))
                {
                    measureColumnType = MeasureColumnType.TargetPercent;
                }
            }
            return measureColumnType;
        }
    }
}
