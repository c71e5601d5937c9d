/*
 * Creates the company-level view for one period by aggregating Quanta_{period} over every
 * dimension, so that only StreamsID and PeriodIndex remain as keys. The period with ID -2 also
 * gets an _MTD view. Views are schema-bound and carry COUNT_BIG so that, for a Full summary, a
 * unique clustered index can turn them into indexed views.
 */
using System;
using Dorlavex.Constants.ETL;
using static Dorlavex.Database.Constants;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods
{
	public class PeriodTransactionCompanyViewCreator
	{
		public PeriodTransactionCompanyViewCreator(SummaryType type, MTDTimes mtdTimes, Action<string> sqlExecuter, string sumOfScalarTitlesJoined, DataCompressionType dataCompressionType)
		{
			Type = type;
			MTDTimes = mtdTimes;
			SQLExecuter = sqlExecuter;
			SumOfScalarTitlesJoined = sumOfScalarTitlesJoined;
			DataCompressionType = dataCompressionType;
		}

		public MTDTimes MTDTimes { get; }
        public Action<string> SQLExecuter { get; }
        public string SumOfScalarTitlesJoined { get; }
        public SummaryType Type { get; }

		private DataCompressionType DataCompressionType { get; }

        public void Create(SummaryPeriodType period)
		{
		    string createViewSql =
		        $@"create view [Transaction_{period.NameOrID}_Company] with schemabinding as select [StreamsID], [PeriodIndex], {SumOfScalarTitlesJoined}, sum([RecordCount]) as [RecordCount], count_big(*) as [CountBig] from [dbo].[Quanta_{period.NameOrID}] group by [StreamsID], [PeriodIndex]";
		    string createIndexSql =
		        $@"create unique clustered index [ci_Transaction_{
                period.NameOrID}_Company] on [Transaction_{period.NameOrID}_Company] ([StreamsID], [PeriodIndex]) with (data_compression = {DataCompressionType})";

            // The view must exist before its index, so this order is required; summary types other
            // than Full keep a plain view.
            SQLExecuter(createViewSql);
		    if (Type == SummaryType.Full)
		    {
		        SQLExecuter(createIndexSql);
		    }

		    if (period.ID == -2)
			{
			    string createMtdViewSql =
			        $@"create view [Transaction_{period.NameOrID}_Company_MTD] with schemabinding as ";
                // Reads raw Quanta rather than Quanta_{period}. It keeps only rows whose day of
                // month is at most MTDTimes.CutOffDay and whose period value is in the MTDTimes
                // index list, and each row counts as one record.
                string selectSql =
			        $@"select [StreamsID], {period.WrappedTitle} as [PeriodIndex], {SumOfScalarTitlesJoined}, count_big(*) as [RecordCount], count_big(*) as [CountBig]  from [dbo].[Quanta] {
                            $" where DAY([Moment]) <= {MTDTimes.CutOffDay} and {period.WrappedTitle} in ({MTDTimes.IndexesAsCommaSeparatedString})"} group by [StreamsID], {period.WrappedTitle}";

			    SQLExecuter($"{createMtdViewSql} {selectSql}");
				
                if (Type == SummaryType.Full)
			    {
			        // Replace rewrites both the index name and the view name, so
			        // [ci_Transaction_W_Company] on [Transaction_W_Company] becomes
			        // [ci_Transaction_W_Company_MTD] on [Transaction_W_Company_MTD].
			        SQLExecuter(createIndexSql.Replace("_Company]", "_Company_MTD]"));
			    }
			}
		}
	}
}
