using System.Collections.Generic;
using System.Data.SqlClient;
using CSharpFunctionalExtensions;

namespace Dorlavex.Sync.Server
{
    /// <summary>
    /// The dependency walks behind DataLineageAPI, read from the sync database's sys.sql_expression_dependencies
    /// for objects of the sync schema. Dependent names are the objects a name uses (a view's tables and views);
    /// depending names are the objects that use it. Each walk follows the chain down to MAX_RECURSION_DEPTH levels.
    /// </summary>
    public partial class DataLineageAPI
    {
        private const string DependentSqlNamesSql =
            "SELECT DISTINCT d.referenced_entity_name FROM sys.sql_expression_dependencies d " +
            "WHERE d.referencing_id = OBJECT_ID(QUOTENAME('sync') + '.' + QUOTENAME(@SqlName)) " +
            "AND d.referenced_entity_name IS NOT NULL";

        private const string DependingSqlNamesSql =
            "SELECT DISTINCT OBJECT_NAME(d.referencing_id) FROM sys.sql_expression_dependencies d " +
            "WHERE d.referenced_id = OBJECT_ID(QUOTENAME('sync') + '.' + QUOTENAME(@SqlName)) " +
            "AND OBJECT_NAME(d.referencing_id) IS NOT NULL";

        /// <summary>
        /// Past the depth limit the walk fails when failWhenTooDeep is set; otherwise it stops there and keeps
        /// what it found.
        /// </summary>
        private Result<ISet<string>> GetAllDependentSqlNames(string sqlName, int depth, bool failWhenTooDeep) =>
            Walk(sqlName, depth, failWhenTooDeep, DependentSqlNamesSql);

        private Result<ISet<string>> GetAllDependingSqlNames(string sqlName, int depth, bool failWhenTooDeep) =>
            Walk(sqlName, depth, failWhenTooDeep, DependingSqlNamesSql);

        private Result<ISet<string>> Walk(string sqlName, int depth, bool failWhenTooDeep, string sql)
        {
            var names = new HashSet<string>();

            if (depth > MAX_RECURSION_DEPTH)
            {
                var message = $"The dependencies of '{sqlName}' go deeper than {MAX_RECURSION_DEPTH} levels.";
                Logger.Warn(message);

                return failWhenTooDeep ? Result.Failure<ISet<string>>(message) : Result.Success<ISet<string>>(names);
            }

            foreach (var name in ReadNames(sql, sqlName))
            {
                names.Add(name);

                var deeper = Walk(name, depth + 1, failWhenTooDeep, sql);
                if (deeper.IsFailure)
                {
                    return deeper;
                }

                names.UnionWith(deeper.Value);
            }

            return Result.Success<ISet<string>>(names);
        }

        private List<string> ReadNames(string sql, string sqlName)
        {
            using (var connection = SyncSqlConnectionFactory.CreateSqlConnection())
            {
                return connection.List<string>(sql, new SqlParameter("@SqlName", sqlName));
            }
        }
    }
}
