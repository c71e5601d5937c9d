/*
 * Looks up a custom period type's ID by its name through a shared master connection cache.
 */
using System.Data.SqlClient;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Repositories
{
    public class CustomPeriodRepository : ICustomPeriodRepository
    {
        private IMasterSqlConnectionCache _connectionCache;

        public CustomPeriodRepository(IMasterSqlConnectionCache connectionCache)
        {
            _connectionCache = connectionCache;
        }

        public int? GetCustomPeriodTypeID(string periodTypeName)
        {
            // The name is bound as @periodName rather than joined into the query text, and the
            // int? from IntegerOrDefault is returned unchanged.
            var retainedEarningsCustomPeriodTypeID = _connectionCache.WrappedSqlConnection
                .IntegerOrDefault(@"SELECT [ID] FROM [CustomPeriodType] Where [Name] = @periodName",
                    parameters: new SqlParameter("@periodName", periodTypeName)
                );
            return retainedEarningsCustomPeriodTypeID;
        }
    }
}
