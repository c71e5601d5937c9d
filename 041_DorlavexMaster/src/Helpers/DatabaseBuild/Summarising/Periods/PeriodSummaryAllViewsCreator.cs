/*
 * Builds and runs SQL that creates the all-dimension summary views for one period:
 * Summary_{NameOrID}_ALL, then Summary_{NameOrID}_ALL_MTD when the period is the MTD period, then
 * Summary_{NameOrID}_ALL_Day. Transaction summaries read prebuilt Transaction_{NameOrID}_ALL
 * sources, while other types aggregate the Quanta table directly, grouping by stream, the period
 * column and every dimension and group column. When IncludeQuantaBInViews is set, a UNION ALL over
 * QuantaB is appended, with its period index taken from SummariserUtilities and its rows
 * left-joined to PeriodIndex_{NameOrID}. The joined title strings are pasted into the SQL
 * verbatim.
 */
using System;
using static Dorlavex.Database.Constants;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods
{
    public class PeriodSummaryAllViewsCreator
    {
        /// <summary>
        /// Period ID that adds the extra _MTD view to the ones created for every period.
        /// </summary>
        private const int MtdPeriodID = -2;

        /// <summary>
        /// Only sqlExecutor is null-checked; the title strings go into the SQL as given, so they
        /// must already be comma-separated column lists.
        /// </summary>
        public PeriodSummaryAllViewsCreator(SummaryType type, MTDTimes mtdTimes, Action<string> sqlExecutor, string dimensionAndGroupTitlesJoined, string sumOfScalarTitlesJoined, bool includeQuantaBInViews, string scalarTitlesJoined)
        {
            Type = type;
            MTDTimes = mtdTimes;
            SqlExecutor = sqlExecutor ?? throw new ArgumentNullException(nameof(sqlExecutor));
            DimensionAndGroupTitlesJoined = dimensionAndGroupTitlesJoined;
            SumOfScalarTitlesJoined = sumOfScalarTitlesJoined;
            IncludeQuantaBInViews = includeQuantaBInViews;
            ScalarTitlesJoined = scalarTitlesJoined;
        }

        public string DimensionAndGroupTitlesJoined { get; }
        public bool IncludeQuantaBInViews { get; }
        public MTDTimes MTDTimes { get; }
        public string ScalarTitlesJoined { get; }
        public Action<string> SqlExecutor { get; }
        public string SumOfScalarTitlesJoined { get; }
        public SummaryType Type { get; }

        public void Create(SummaryPeriodType period)
        {
            // Transaction reads precomputed rows and their RecordCount; otherwise scalars are
            // summed and rows counted per group. For a NameOrID of Week the period column is
            // [Period_Week], renamed to [PeriodIndex], so both branches expose the same column
            // list for the union.
            var selectAllPeriod = Type == SummaryType.Transaction ?
                $"select [StreamsID], [PeriodIndex], {DimensionAndGroupTitlesJoined}, {ScalarTitlesJoined}, [RecordCount] from [Transaction_{period.NameOrID}_ALL]"
                :
                $"select [StreamsID], {"[Period_" + period.NameOrID + "]"} as [PeriodIndex], {DimensionAndGroupTitlesJoined}, {SumOfScalarTitlesJoined}, count(*) as [RecordCount] from [Quanta] group by [StreamsID], {"[Period_" + period.NameOrID + "]"}, {DimensionAndGroupTitlesJoined}";

            var unionQuantaB = IncludeQuantaBInViews ? GetUnionQuantaB(period) : string.Empty;

            var sql = $"{selectAllPeriod} {unionQuantaB} ";

            // The _ALL view is created for every period, before any MTD or Day view.
            SqlExecutor?.Invoke("create view [Summary_" + period.NameOrID + "_ALL] as " + sql);

            //MTD
            if (period.ID == MtdPeriodID)
            {
                if (Type == SummaryType.Quantum)
                {
                    var quanta1 = string.Empty;
                    var quantaB = string.Empty;
                    // Quantum MTD keeps only Quanta rows whose day of month is at or below
                    // MTDTimes.CutOffDay and groups by [Period_Month], whatever the period passed
                    // in.
                    quanta1 += " select [StreamsID], [Period_Month] as [PeriodIndex], " + DimensionAndGroupTitlesJoined + ", " + SumOfScalarTitlesJoined + ",count(*) as [RecordCount] from [dbo].[Quanta]" + $" where DAY([Moment]) <= '{MTDTimes.CutOffDay}' " + " group by [StreamsID], [Period_Month], " + DimensionAndGroupTitlesJoined;

                    if (IncludeQuantaBInViews)
                        quantaB = " UNION ALL " + quanta1.Replace("Quanta", "QuantaB");

                    var sql2 = $"{quanta1} {quantaB} ";

                    SqlExecutor?.Invoke("create view [Summary_" + period.NameOrID + "_ALL_MTD] as " + sql2);
                }
                else
                {
                    // The MTD branch of GetUnionQuantaB is included here only when
                    // IncludeQuantaBInViews is set.
                    sql = $"{selectAllPeriod} {(IncludeQuantaBInViews ? GetUnionQuantaB(period, true) : string.Empty)}";
                    // Replacing _ALL with _ALL_MTD points the select at
                    // Transaction_{NameOrID}_ALL_MTD instead of the _ALL source.
                    SqlExecutor?.Invoke("create view [Summary_" + period.NameOrID + "_ALL_MTD] as " + sql.Replace("_ALL", "_ALL_MTD"));
                }
            }

            // The Day-level select adds [Moment] to the columns and, for Quanta, to the grouping,
            // giving one row per stream, period index, dimension combination and moment.
            var baseSelect = Type == SummaryType.Transaction ?
                $"select [StreamsID], [PeriodIndex], [Moment], {DimensionAndGroupTitlesJoined}, {ScalarTitlesJoined}, [RecordCount] from [Transaction_{period.NameOrID}_ALL_Day]"
                :
                $"select [StreamsID], {"[Period_" + period.NameOrID + "]"} as [PeriodIndex], [Moment], {DimensionAndGroupTitlesJoined}, {SumOfScalarTitlesJoined}, count(*) as [RecordCount] from [Quanta] group by [StreamsID], {"[Period_" + period.NameOrID + "]"}, {DimensionAndGroupTitlesJoined}, [Moment]";

            // Without QuantaB the Day view is the base select alone and the method stops here.
            if (!IncludeQuantaBInViews)
            {
                SqlExecutor?.Invoke(
                    "create view [Summary_" + period.NameOrID + "_ALL_Day] as " + baseSelect);
                return;
            }

            // QuantaB rows take [Moment] from the left-joined PeriodIndex table, so a QuantaB
            // moment with no match there shows a null Moment in the Day view.
            var selectQuantaBGroupBy = $"select [StreamsID], {SummariserUtilities.GetQuantaBPeriodIndexDefinition(period)} as [PeriodIndex], pm.[Moment], {DimensionAndGroupTitlesJoined}, {SumOfScalarTitlesJoined}, count(*) as [RecordCount] from [QuantaB] left outer join [PeriodIndex_" + period.NameOrID + "] pm on pm.[Moment] = [QuantaB].[Moment] group by [StreamsID], " + SummariserUtilities.GetQuantaBPeriodIndexDefinition(period) + ", pm.[Moment], " + DimensionAndGroupTitlesJoined;
            SqlExecutor?.Invoke("create view [Summary_" + period.NameOrID + "_ALL_Day] as " + baseSelect + " union all " + selectQuantaBGroupBy);
        }

        private string GetUnionQuantaB(SummaryPeriodType period, bool isMTD = false)
        {
            // Returns text starting with " union all" so it can follow a select directly; isMTD
            // inserts the cut-off-day filter before the group by.
            var union = " union all select [StreamsID], " + SummariserUtilities.GetQuantaBPeriodIndexDefinition(period) + " as [PeriodIndex], " + DimensionAndGroupTitlesJoined + ", " + SumOfScalarTitlesJoined + ", count(*) as [RecordCount] from [QuantaB] left outer join [PeriodIndex_" + period.NameOrID + "] pm on pm.[Moment] = [QuantaB].[Moment] ";
            if (isMTD)
            {
                union += $"where DAY([QuantaB].[Moment]) <= '{MTDTimes.CutOffDay}' ";
            }
            union += "group by [StreamsID], " + SummariserUtilities.GetQuantaBPeriodIndexDefinition(period) + ", " + DimensionAndGroupTitlesJoined;
            return union;
        }
    }
}
