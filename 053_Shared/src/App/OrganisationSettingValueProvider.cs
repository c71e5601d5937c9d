/*
 * Looks up one organisation setting by name over the shared cached master connection, passing the
 * name as a SQL parameter.
 */
using System.Data.SqlClient;
using Shared.Sql.Connection;

namespace Shared.App
{
    /// <summary>
    /// Reads organisation settings from the [Setting] table of the master database.
    /// </summary>
    public class OrganisationSettingValueProvider : IOrganisationSettingValueProvider
    {
        public OrganisationSettingValueProvider(IMasterSqlConnectionCache masterSqlConnectionCache)
        {
            MasterSqlConnectionCache = masterSqlConnectionCache;
        }

        private IMasterSqlConnectionCache MasterSqlConnectionCache { get; }

        public string GetValue(string name)
        {
            // top 1 keeps one row if a name repeats; the null argument is what comes back when no
            // row matches.
            return MasterSqlConnectionCache.WrappedSqlConnection.StringOrDefault(
                "select top 1 [Value] from [Setting] where [Name] = @name",
                null,
                new SqlParameter("@name", name));
        }
    }
}
