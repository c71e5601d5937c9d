/*
 * Creates the _ALL views for one summary period by sending CREATE VIEW statements to the supplied
 * executer, inserting the dimension/group and scalar column lists verbatim.
 * Transaction_{period}_ALL reads the aggregated Quanta_{period} table.
 * Transaction_{period}_ALL_Day reads raw Quanta, exposes Period_{period} as PeriodIndex, keeps
 * Moment and counts each row as 1.
 */
using System;
using static Dorlavex.Database.Constants;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods
{
	public class PeriodTransactionAllViewsCreator
	{
        public PeriodTransactionAllViewsCreator(SummaryType type, Action<string> sqlExecuter, string dimensionAndGroupTitlesJoined, string scalarTitlesJoined)
		{
			Type = type;
			SQLExecuter = sqlExecuter;
		    DimensionAndGroupTitlesJoined = dimensionAndGroupTitlesJoined;
		    ScalarTitlesJoined = scalarTitlesJoined;
		}

		public string DimensionAndGroupTitlesJoined { get; }
        public string ScalarTitlesJoined { get; }
        public Action<string> SQLExecuter { get; }
        public SummaryType Type { get; }

        public void Create(SummaryPeriodType period)
		{
			SQLExecuter($"create view [Transaction_{period.NameOrID}_ALL] as select [StreamsID], [PeriodIndex], {DimensionAndGroupTitlesJoined}, {ScalarTitlesJoined}, [RecordCount] from [Quanta_{period.NameOrID}]");
			SQLExecuter($"create view [Transaction_{period.NameOrID}_ALL_Day] as select [StreamsID], [Period_{period.NameOrID}] as [PeriodIndex], [Moment], {DimensionAndGroupTitlesJoined}, {ScalarTitlesJoined}, 1 as [RecordCount] from [Quanta]");

			// Only the period with ID -2 gets an _ALL_MTD view. It reads Quanta_MTD, except when
			// the summary type is Quanta, where it reads raw Quanta in the Day layout.
			if (period.ID == -2)
			{
			    SQLExecuter(Type != SummaryType.Quanta
			        ? $"create view [Transaction_{period.NameOrID}_ALL_MTD] as select [StreamsID], [PeriodIndex], {DimensionAndGroupTitlesJoined}, {ScalarTitlesJoined}, [RecordCount] from [Quanta_MTD]"
			        : $"create view [Transaction_{period.NameOrID}_ALL_MTD] as select [StreamsID], [Period_{period.NameOrID}] as [PeriodIndex], [Moment], {DimensionAndGroupTitlesJoined}, {ScalarTitlesJoined}, 1 as [RecordCount] from [Quanta]");
			}
		}
	}
}
