/*
 * Renames a dimension in the live database. It updates the Name column of the dimension's row in
 * the Branch table, found by global identifier, and succeeds only when exactly one row changed.
 */
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.DatabaseDesigns;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Databases.Edit.LiveModels
{
    public class LiveDimensions : ILiveDimensions
    {
        public LiveDimensions(IWrappedDBConnection dbConnection)
        {
            DbConnection = dbConnection;
        }

        IWrappedDBConnection DbConnection { get; }

        public Result UpdateName(System.Guid globalId, DimensionName name)
        {
            // Dimensions are stored as rows of the Branch table. Both the name and the identifier
            // are passed as parameters, not spliced into the SQL.
            const string sql = "Update [Branch] SET [Name] = @name WHERE [GlobalID] = @globalId";
            var parameters = new DbParameter[]
            {
                new SqlParameter("@name", name.ToString()),
                new SqlParameter("@globalId", SqlDbType.UniqueIdentifier) {Value = globalId}
            };

            var rowsAffected = DbConnection.ExecuteSqlCommand(sql, parameters);
            // Zero rows means no row has that GlobalID, and more than one means the identifier is
            // not unique. Both return a failure carrying the count, but rows already changed stay
            // changed.
            if (rowsAffected != 1)
            {
                return Result.Failure($"{rowsAffected} rows were affected when updating the name of dimension '{globalId}' to '{name}'. Expected 1.");
            }

            return Result.Success();
        }
    }
}
