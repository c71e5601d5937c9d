/*
 * Copies every custom period of one named type from the database named in the constructor into the
 * Period table on the given connection, with period.id as the period type ID. Each end time is
 * moved to the last moment of its day.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Threading;
using Dorlavex.Master.Models.Project;
using Shared.Sql.Connection;
namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    internal class CustomPeriodPopulator
    {
        public CustomPeriodPopulator(IWrappedSqlConnection sqlConnection, string masterDatabaseName)
        {
            this.sqlConnection = sqlConnection;
            this.masterDatabaseName = masterDatabaseName;
        }

        public void Populate(Period period)
        {
            // The name is placed inside brackets in the SQL text, so each ] is doubled to keep it
            // one identifier; null becomes empty.
            string quotedDatabaseName = (masterDatabaseName ?? string.Empty).Replace("]", "]]");
            // EndAt is truncated to midnight and 86,399,997 ms are added, so an end at 14:20
            // becomes 23:59:59.997 on the same day. The type name goes in as a parameter, while
            // period.id is written into the text.
            string commandText = "insert into [Period] ([PeriodTypeID], [Name], [StartAt], [EndAt], [CustomYear]) " +
                $"select {period.id},cPeriod.[Name],[StartAt],DATEADD(ms, (60*60*24*1000-3),DATEADD(dd, DATEDIFF(dd, 0, [EndAt]),0)),[CustomYear] from [{quotedDatabaseName}]..[CustomPeriod] cPeriod, [{quotedDatabaseName}]..[CustomPeriodType] cType " +
                "where cType.[Name] = @periodTypeName and cType.[ID] = cPeriod.[CustomPeriodTypeID] order by cPeriod.[StartAt] ";
            // Runs with a one-hour timeout, no cancellation and no transaction.
            sqlConnection.ExecuteSqlCommand(commandText, CancellationToken.None, TimeSpan.FromSeconds(3600), (DbTransaction)null,
                new SqlParameter("@periodTypeName", period.name ?? string.Empty));
        }

        private string masterDatabaseName;
        private IWrappedSqlConnection sqlConnection;
    }
}
