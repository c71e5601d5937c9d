/*
 * Builds a derived column header from a base header that may begin with a period and a pipe. The
 * text before the first "|" is kept as the period, and the title or symbol is placed around the
 * rest according to the variance flags.
 */
using Shared.CQS;

namespace Dorlavex.Query.Finance.CustomColumns
{
    public class GetDerivedFsColumnsHeaderQuery : IQuery<CustomColumnHeader>
    {
        public string BaseHeader { get; set; }
        public string TitleOrSymbol { get; set; }
        public bool IsVariance { get; set; }
        public bool IsVariancePercent { get; set; }
    }

    public class CustomColumnHeader
    {
        public string Period { get; set; }
        public string ColumnName { get; set; }
    }

    public class GetDerivedFsColumnsHeader : IQueryHandler<GetDerivedFsColumnsHeaderQuery, CustomColumnHeader>
    {


        public CustomColumnHeader Handle(GetDerivedFsColumnsHeaderQuery query)
        {
            var fullHeader = query.BaseHeader;

            // Only the first pipe splits the header; any later pipes stay in the base part. A null
            // BaseHeader throws here.
            var pipeIndex = fullHeader.IndexOf("|", System.StringComparison.Ordinal);
            var hasPeriod = pipeIndex != -1;
            var period = hasPeriod ? fullHeader.Substring(0, pipeIndex) : string.Empty;
            var baseHeader = hasPeriod ? fullHeader.Substring(pipeIndex + 1) : fullHeader;

            string columnName;
            // IsVariance takes precedence when both flags are set. With "Q1|Actual" and symbol
            // "Var", variance gives "Q1|Var Actual", percent gives "Q1|(Actual) Var", and
            // otherwise the result is "Q1|Var (Actual)".
            if (query.IsVariance)
            {
                columnName = hasPeriod ? period + "|" + query.TitleOrSymbol + " " + baseHeader : query.TitleOrSymbol + " " + baseHeader;
            }
            else if (query.IsVariancePercent)
            {
                columnName = hasPeriod ? $"{period}|({baseHeader}) {query.TitleOrSymbol}" : $"({baseHeader}) {query.TitleOrSymbol}";
            }
            else
            {
                columnName = hasPeriod ? period + "|" + query.TitleOrSymbol + " (" + baseHeader + ")" : query.TitleOrSymbol + " (" + baseHeader + ")";
            }

            return new CustomColumnHeader
            {
                Period = period,
                ColumnName = columnName,
            };
        }
    }

}
