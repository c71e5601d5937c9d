/*
 * Creates the per-period transaction view for one to three dimensions by grouping Quanta_{period}
 * on stream, period index and the dimension columns. For the period with ID -2 it also creates a
 * matching _MTD view over Quanta_MTD. Only a Full summary with no suppressed dimension gets a
 * unique clustered index, and _MTD views are never indexed here.
 */
using System;
using Dorlavex.Constants.ETL;
using static Dorlavex.Database.Constants;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods
{
	public class PeriodTransactionViewCreator
	{
		public PeriodTransactionViewCreator(SummaryType type, Action<string> sqlExecuter, string sumOfScalarTitlesJoined, DataCompressionType dataCompressionType)
		{
			Type = type;
			SQLExecuter = sqlExecuter;
			SumOfScalarTitlesJoined = sumOfScalarTitlesJoined;
            DataCompressionType = dataCompressionType;
        }

        public Action<string> SQLExecuter { get; }
        public string SumOfScalarTitlesJoined { get; }
        public SummaryType Type { get; }

		private DataCompressionType DataCompressionType { get; }
		
		public void Create(SummaryPeriodType period, Dimension dimension1, Dimension dimension2 = null, Dimension dimension3 = null)
		{
			// The name and the column list follow the argument order, so dimensions 5 then 2 for
			// NameOrID W give Transaction_W_5_2 with the titles of 5 then 2. Dimension3 without
			// dimension2 gives Transaction_W_5_9, and dimension1 is required.
			string viewName = $"Transaction_{period.NameOrID}_{dimension1.ID}";
			if (dimension2 != null) viewName += "_" + dimension2.ID;
			if (dimension3 != null) viewName += "_" + dimension3.ID;

			string titles = dimension1.WrappedTitle;
			if (dimension2 != null) titles += ", " + dimension2.WrappedTitle;
			if (dimension3 != null) titles += ", " + dimension3.WrappedTitle;

		    string createViewSql =
                $@"create view {viewName} with schemabinding as select [StreamsID], [PeriodIndex], {titles}, {SumOfScalarTitlesJoined}, sum([RecordCount]) as [RecordCount], count_big(*) as [CountBig] from [dbo].[Quanta_{period.NameOrID}] group by [StreamsID], [PeriodIndex], {titles}";
			SQLExecuter(createViewSql);

            //Only if the view is suppressed do nothing
            bool isViewSuppressed = SummariserUtilities.IsAnyDimensionSuppressed(dimension1, dimension2, dimension3);
            // The unique clustered index needs the schema-bound view and COUNT_BIG above. Its keys
            // repeat the GROUP BY columns, so each view row is unique.
            if (Type == SummaryType.Full && !isViewSuppressed)
		    {
		        string createIndexSql =
		            $@"create unique clustered index [ci_{viewName}] on [{viewName}] ([StreamsID], [PeriodIndex], {titles}) with (sort_in_tempdb = on, data_compression = {DataCompressionType})";

                SQLExecuter(createIndexSql);
            }

		    if (period.ID == -2)
		    {
			    // Outside the Quanta type the MTD view reuses PeriodIndex from Quanta_MTD. For
			    // Quanta it reads Period_Month instead and exposes it as PeriodIndex.
			    if (Type != SummaryType.Quanta)
			    {
					createViewSql = $@"create view {viewName+"_MTD"} with schemabinding as select [StreamsID], [PeriodIndex], {titles}, {SumOfScalarTitlesJoined}, sum([RecordCount]) as [RecordCount], count_big(*) as [CountBig] from [dbo].[Quanta_MTD] group by [StreamsID], [PeriodIndex], {titles}";
					SQLExecuter(createViewSql);
				}
				else
			    {
					createViewSql = $@"create view {viewName+"_MTD"} with schemabinding as select [StreamsID], [Period_Month] as [PeriodIndex], {titles}, {SumOfScalarTitlesJoined}, sum([RecordCount]) as [RecordCount], count_big(*) as [CountBig] from [dbo].[Quanta_MTD] group by [StreamsID], [Period_Month], {titles}";
					SQLExecuter(createViewSql);
				}

			}
		}
	}
}
