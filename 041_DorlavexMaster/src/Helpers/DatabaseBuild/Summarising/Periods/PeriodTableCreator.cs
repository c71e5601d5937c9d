/*
 * Builds a physical Quanta_{NameOrID} table for one period and fills it by aggregating
 * [dbo].[Quanta] by stream, the period's column and every dimension and group column. Create runs
 * its steps in a fixed order: create table, a clustered index for Transaction, the aggregating
 * insert, then for Transaction one nonclustered index per unsuppressed dimension. Compression for
 * the table and all its indexes comes from DatabaseFeatures. For a Day period with a non-zero
 * Quantity, the insert is limited to recent period indexes counted back from
 * BuildStartPeriodIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Constants.ETL;
using static Dorlavex.Database.Constants;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods
{
    public class PeriodTableCreator
    {
        public PeriodTableCreator(SummaryType type,
            Action<string> sqlExecuter, string dimensionAndGroupTitlesJoined,
            string sumOfScalarTitlesJoined, string scalarTitlesJoined, List<string> scalarTitles,
            List<Dimension> dimensionsAndGroups, DatabaseFeatures databaseFeatures, int buildStartPeriodIndex)
        {
            Type = type;
            SQLExecuter = sqlExecuter;
            DimensionAndGroupTitlesJoined = dimensionAndGroupTitlesJoined;
            SumOfScalarTitlesJoined = sumOfScalarTitlesJoined;
            ScalarTitlesJoined = scalarTitlesJoined;
            ScalarTitles = scalarTitles;
            DimensionsAndGroups = dimensionsAndGroups;
            DatabaseFeatures = databaseFeatures;
            BuildStartPeriodIndex = buildStartPeriodIndex;
        }
        public string DimensionAndGroupTitlesJoined { get; }
        public List<Dimension> DimensionsAndGroups { get; }
        public List<string> ScalarTitles { get; }
        public string ScalarTitlesJoined { get; }
        public Action<string> SQLExecuter { get; }
        public string SumOfScalarTitlesJoined { get; }
        public SummaryType Type { get; }
        private DatabaseFeatures DatabaseFeatures { get; }
        private int BuildStartPeriodIndex { get; }

        public void Create(SummaryPeriodType period)
        {
            var dimensionDefinitionList = new List<string>();
            foreach (var dimension in DimensionsAndGroups)
            {
                dimensionDefinitionList.Add(
                    $"{dimension.WrappedTitle} {dimension.DataType} null");
            }

            // BatchID is an identity primary key kept nonclustered, leaving the clustered slot
            // free for the Transaction index on StreamsID and PeriodIndex.
            var clusteredIndexDefn = "[BatchID] int identity(1,1) not null";
            clusteredIndexDefn += @" primary key nonclustered with (data_compression = " + DatabaseFeatures.DataCompressionTypeQuantaPeriodTables.ToStringLower() + @")";
            // StreamsID is tinyint and PeriodIndex smallint, so source values outside 0–255 or
            // -32768–32767 make the insert fail; each scalar becomes a not-null float column.
            SQLExecuter($"create table [dbo].[Quanta_{period.NameOrID}] ({clusteredIndexDefn}, [StreamsID] tinyint not null, [PeriodIndex] smallint not null, {string.Join(", ", dimensionDefinitionList)}, {string.Join(", ", ScalarTitles.Select(s => $"{s} float not null"))}, [RecordCount] int not null) with (data_compression = {DatabaseFeatures.DataCompressionTypeQuantaPeriodTables.ToStringLower()})");
            // The clustered index is created while the table is still empty, before the insert, so
            // the loaded rows go straight into it.
            if (Type == SummaryType.Transaction) CreateClusteredIndex(period);
            var daysToSummarise = DaysToSummariseWhereClause(period);
            // daysToSummarise is either empty or ends with a space, because it sits directly
            // before "group by"; tablock takes a table lock for the bulk insert.
            SQLExecuter($"insert into [dbo].[Quanta_{period.NameOrID}] with (tablock) ([StreamsID], [PeriodIndex], {DimensionAndGroupTitlesJoined}, {ScalarTitlesJoined}, [RecordCount]) select [StreamsID], [Period_{period.NameOrID}], {DimensionAndGroupTitlesJoined}, {SumOfScalarTitlesJoined}, count(*) from [dbo].[Quanta] {daysToSummarise}group by [StreamsID], [Period_{period.NameOrID}], {DimensionAndGroupTitlesJoined}");

            // Non-Transaction tables keep only the primary key.
            if (Type != SummaryType.Transaction)
            {
                return;
            }

            foreach (var dimension in DimensionsAndGroups)
            {
                // Suppressed dimensions get no index.
                if (dimension.IsSuppressed)
                    continue;
                SQLExecuter($"create index [ai_Quanta_{period.NameOrID}_{dimension.ID}] on [Quanta_{period.NameOrID}] ([StreamsID], [PeriodIndex], {dimension.WrappedTitle}) with (sort_in_tempdb = on, data_compression = {DatabaseFeatures.DataCompressionTypeQuantaPeriodTables.ToStringLower()})");
            }
        }

        private void CreateClusteredIndex(SummaryPeriodType period)
        {
            SQLExecuter($"create clustered index [ci_Quanta_{period.NameOrID}] on [Quanta_{period.NameOrID}] ([StreamsID], [PeriodIndex]) with (sort_in_tempdb = on, data_compression = {DatabaseFeatures.DataCompressionTypeQuantaPeriodTables.ToStringLower()})");
        }

        private string DaysToSummariseWhereClause(SummaryPeriodType period)
        {
            // Stays empty when the period isn't Day or Quantity is zero, so all of Quanta is
            // summarised.
            string daysToSummarise = @"";

            if (period.Name == "Day" && period.Quantity != 0)
            {
                // Example: BuildStartPeriodIndex 500 and Quantity 30 give breakpoint 469,
                // producing "where [Period_{NameOrID}] >= 469 ".
                int breakpoint = BuildStartPeriodIndex - (period.Quantity + 1);
                daysToSummarise = $"where [Period_{period.NameOrID}] >= {breakpoint} ";
            }

            return daysToSummarise;
        }
    }
}
