/*
 * Wraps another IStreamsStep so that two staging tables exist while it runs and are removed
 * afterwards. The tables are built with the same SQL generator as the Quanta table, one for
 * balance sheet and one for profit and loss data. Warnings, duration and summary logging are
 * forwarded unchanged to the wrapped step.
 */
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    [ExcludeFromCodeCoverage]
    internal class StreamsStepStagingTablesDecorator : IStreamsStep
    {
        private readonly IStreamsStep _decoratee;
        private readonly IDatabaseBuilder _databaseBuilder;

        public StreamsStepStagingTablesDecorator(IStreamsStep decoratee, IDatabaseBuilder databaseBuilder)
        {
            _decoratee = decoratee;
            _databaseBuilder = databaseBuilder;
        }
        
        public bool? HasDataWarnings => _decoratee.HasDataWarnings;

        public System.TimeSpan Duration => _decoratee.Duration;

        public void AddStepSummaryLogTo(IBuildLogger logs) => _decoratee.AddStepSummaryLogTo(logs);

        public void Execute()
        {
            // Creation happens outside the try: if it throws, the wrapped step does not run and no
            // drop is attempted.
            CreateStagingTables(_databaseBuilder);

            try
            {
                _decoratee.Execute();
            }
            finally
            {
                // The finally drops the tables whether the wrapped step succeeds or throws.
                DropStagingTables(_databaseBuilder);
            }
        }

        private static readonly string BalanceSheetStagingTableName = "Quanta_Balance Sheet";
        private static readonly string ProfitAndLossStagingTableName = "Quanta_Profit and Loss";
        /// <summary>
        /// The # prefix makes these SQL Server local temporary tables, and the brackets are needed
        /// because the names contain spaces.
        /// </summary>
        private static readonly string BalanceSheetStagingTableSqlName = $"[#{BalanceSheetStagingTableName}]";
        private static readonly string ProfitAndLossStagingTableSqlName = $"[#{ProfitAndLossStagingTableName}]";

#pragma warning disable CC0091
        internal static void CreateStagingTables(IDatabaseBuilder databaseBuilder)
        {
            databaseBuilder.BuildDbConnection.ExecuteSqlCommand(CreateQuantaTableStep.GetCreateTableSQL(databaseBuilder, BalanceSheetStagingTableSqlName), databaseBuilder.GetCancellationToken(), databaseBuilder.SqlCommandTimeoutTimeSpan, null);
            databaseBuilder.BuildDbConnection.ExecuteSqlCommand(CreateQuantaTableStep.GetCreateTableSQL(databaseBuilder, ProfitAndLossStagingTableSqlName), databaseBuilder.GetCancellationToken(), databaseBuilder.SqlCommandTimeoutTimeSpan, null);
        }

        internal static void DropStagingTables(IDatabaseBuilder databaseBuilder)
        {
            // Tables are dropped in the reverse of their creation order.
            databaseBuilder.BuildDbConnection.ExecuteSqlCommand($"drop table {ProfitAndLossStagingTableSqlName}", databaseBuilder.GetCancellationToken(), databaseBuilder.SqlCommandTimeoutTimeSpan, null);
            databaseBuilder.BuildDbConnection.ExecuteSqlCommand($"drop table {BalanceSheetStagingTableSqlName}", databaseBuilder.GetCancellationToken(), databaseBuilder.SqlCommandTimeoutTimeSpan, null);
        }
#pragma warning restore CC0091
    }
}
