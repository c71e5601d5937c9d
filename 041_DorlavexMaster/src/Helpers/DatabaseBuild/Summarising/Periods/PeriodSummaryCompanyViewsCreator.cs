/*
 * Creates the company-level summary objects for one period, which aggregate by stream and period
 * index only, with no dimension columns. Create emits Summary_{NameOrID}_Company, then
 * Summary_{NameOrID}_Company_MTD for the MTD period, then Summary_{NameOrID}_Company_Day. Quantum
 * summaries aggregate Quanta directly, while other types read Transaction_{NameOrID}_Company
 * sources. When IncludeQuantaBInViews is set, QuantaB selects from the two private helpers are
 * unioned in, one plain and one filtered to the MTD cut-off day. Besides RecordCount, the company
 * and MTD selects also produce CountBig from count_big(*).
 */
using System;
using static Dorlavex.Database.Constants;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods
{
    public class PeriodSummaryCompanyViewsCreator
    {
        private const int MtdPeriodID = -2;

        public PeriodSummaryCompanyViewsCreator(SummaryType type, MTDTimes mtdTimes, Action<string> sqlExecutor, string sumOfScalarTitlesJoined, bool includeQuantaBInViews, string scalarTitlesJoined)
        {
            Type = type;
            MTDTimes = mtdTimes;
            SqlExecutor = sqlExecutor ?? throw new ArgumentNullException(nameof(sqlExecutor));
            SumOfScalarTitlesJoined = sumOfScalarTitlesJoined;
            IncludeQuantaBInViews = includeQuantaBInViews;
            ScalarTitlesJoined = scalarTitlesJoined;
        }

        public bool IncludeQuantaBInViews { get; }
        public MTDTimes MTDTimes { get; }
        public string ScalarTitlesJoined { get; }
        public Action<string> SqlExecutor { get; }
        public string SumOfScalarTitlesJoined { get; }
        public SummaryType Type { get; }

        public void Create(SummaryPeriodType period, bool forceColumnStoreFeature)
        {
            // "with (noexpand)" is added only for Transaction, making SQL Server read the indexed
            // view's stored rows rather than expanding its definition.
            var selectAllPeriod = Type == SummaryType.Quantum ?
                $"select [StreamsID], [Period_{period.NameOrID}] as [PeriodIndex], {SumOfScalarTitlesJoined}, count(*) as [RecordCount], count_big(*) as [CountBig] from [Quanta] group by [StreamsID], [Period_{period.NameOrID}]" :
                $"select [StreamsID], [PeriodIndex], {ScalarTitlesJoined}, [RecordCount], [CountBig] from [Transaction_{period.NameOrID}_Company] {(Type == SummaryType.Transaction ? "with (noexpand)" : "")}";

            var unionQuantaB = string.Empty;
            var unionQuantaBMtd = string.Empty;
            // Both QuantaB fragments are built up front; the MTD one is used only when the period
            // is the MTD period.
            if (IncludeQuantaBInViews)
            {
                unionQuantaB = GetUnionQuantaB(period);
                unionQuantaBMtd = GetSelectQuantaBMtdFiltered(period);
            }

            var sql = $"{selectAllPeriod} {unionQuantaB} ";
            // Quantum without forceColumnStoreFeature materialises the result into a table with
            // select into, so in that case Summary_{NameOrID}_Company is a table rather than a
            // view.
            if (Type == SummaryType.Quantum && !forceColumnStoreFeature)
            {
                SqlExecutor?.Invoke("with CTE as (" + sql + ") select * into [Summary_" + period.NameOrID + "_Company] from CTE");
            }
            else
            {
                SqlExecutor?.Invoke("create view [Summary_" + period.NameOrID + "_Company] as " + sql);
            }

            if (period.ID == MtdPeriodID)
            {
                // For Quantum the MTD Quanta select stands alone; otherwise it is prefixed with
                // UNION ALL and excludes the month indexes in
                // MTDTimes.IndexesAsCommaSeparatedString, so with indexes 10,11 the filter reads
                // [Period_Month] not in (10,11).
                var union = Type == SummaryType.Quantum ? "" : "UNION ALL";
                var endUnion = Type == SummaryType.Quantum ? "" : @" and [Period_Month] not in (" + MTDTimes.IndexesAsCommaSeparatedString + ")";

                union += " select [StreamsID], [Period_Month] as [PeriodIndex], " + SumOfScalarTitlesJoined + ",count(*) as [RecordCount], count_big(*) as [CountBig] from [dbo].[Quanta]" + $" where DAY([Moment]) <= '{MTDTimes.CutOffDay}' " + $" {endUnion} group by [StreamsID], [Period_Month]";

                var sql2 = $"{union} ";

                if (Type == SummaryType.Quantum)
                {
                    // The Quantum MTD view is the filtered QuantaB select, if any, then UNION ALL
                    // and the Quanta select held in sql2; without QuantaB it is the Quanta select
                    // alone.
                    sql = !string.IsNullOrWhiteSpace(unionQuantaBMtd) ? $"{unionQuantaBMtd} UNION ALL " : "";
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(unionQuantaBMtd))
                    {
                        unionQuantaBMtd = " UNION ALL " + unionQuantaBMtd;
                    }
                    // The Transaction MTD view reads Transaction_{NameOrID}_Company_MTD,
                    // optionally unions the filtered QuantaB rows, then sql2 adds Quanta rows up
                    // to the cut-off day for months outside the index list.
                    sql = (selectAllPeriod + unionQuantaBMtd).Replace("_Company]", "_Company_MTD]");
                }
                SqlExecutor?.Invoke("create view [Summary_" + period.NameOrID + "_Company_MTD] as " + sql + $" {sql2} ");
            }

            // Day selects carry [Moment] but no CountBig. Quantum inner-joins
            // PeriodIndex_{NameOrID} and takes PeriodIndex from it, dropping Quanta rows with no
            // matching moment; other types re-sum RecordCount from the _ALL_Day source, collapsing
            // its dimensions.
            var selectAllPeriod2 = Type == SummaryType.Quantum ?
                $"select [StreamsID], pm.[PeriodIndex], pm.[Moment], {SumOfScalarTitlesJoined}, count(*) as [RecordCount] from [Quanta] inner join [PeriodIndex_{period.NameOrID}] pm on pm.[Moment] = [Quanta].[Moment] group by [StreamsID], pm.[PeriodIndex], pm.[Moment]"
                :
                // ReSharper disable once StringLiteralTypo
                $"select [StreamsID], [PeriodIndex], [Moment], {SumOfScalarTitlesJoined}, sum([RecordCount]) as [RecordCount] from [Transaction_{period.NameOrID}_ALL_Day] group by [StreamsID], [PeriodIndex], [Moment]";

            if (!IncludeQuantaBInViews)
            {
                SqlExecutor?.Invoke("create view [Summary_" + period.NameOrID + "_Company_Day]  as " + selectAllPeriod2);
                return;
            }

            // QuantaB uses a left join, unlike the Quantum side, so unmatched QuantaB rows are
            // kept with a null Moment.
            var selectQuantaBGroupBy = $"select [StreamsID], {SummariserUtilities.GetQuantaBPeriodIndexDefinition(period)} as [PeriodIndex], pm.[Moment], {SumOfScalarTitlesJoined}, count(*) as [RecordCount] from [QuantaB] left outer join [PeriodIndex_" + period.NameOrID + "] pm on pm.[Moment] = [QuantaB].[Moment] group by [StreamsID], " + SummariserUtilities.GetQuantaBPeriodIndexDefinition(period) + ", pm.[Moment]";
            SqlExecutor?.Invoke("create view [Summary_" + period.NameOrID + "_Company_Day] as " + selectAllPeriod2 + " union all " + selectQuantaBGroupBy);
        }

        /// <summary>
        /// Starts with a space and no UNION keyword, so each caller adds its own UNION ALL in the
        /// right place.
        /// </summary>
        private string GetSelectQuantaBMtdFiltered(SummaryPeriodType period)
        {
            return " select [StreamsID], " + SummariserUtilities.GetQuantaBPeriodIndexDefinition(period) + " as [PeriodIndex], " + SumOfScalarTitlesJoined + ", count(*) as [RecordCount], count_big(*) as [CountBig] from [QuantaB] left outer join [PeriodIndex_" + period.NameOrID + "] pm on pm.[Moment] = [QuantaB].[Moment] " + $"where DAY([QuantaB].[Moment]) <= '{MTDTimes.CutOffDay}' " + "group by [StreamsID], " + SummariserUtilities.GetQuantaBPeriodIndexDefinition(period);
        }

        /// <summary>
        /// Starts with "union all" so it can be appended straight after selectAllPeriod.
        /// </summary>
        private string GetUnionQuantaB(SummaryPeriodType period)
        {
            return "union all select [StreamsID], " + SummariserUtilities.GetQuantaBPeriodIndexDefinition(period) + " as [PeriodIndex], " + SumOfScalarTitlesJoined + ", count(*) as [RecordCount], count_big(*) as [CountBig] from [QuantaB] left outer join [PeriodIndex_" + period.NameOrID + "] pm on pm.[Moment] = [QuantaB].[Moment] group by [StreamsID], " + SummariserUtilities.GetQuantaBPeriodIndexDefinition(period);
        }
    }
}
