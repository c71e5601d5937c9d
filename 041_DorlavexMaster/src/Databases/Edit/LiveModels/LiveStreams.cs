/*
 * Applies stream edits to the Streams table of the live database. It renames one row by global
 * identifier, and writes zero-based sort positions for a list of identifiers. Each operation is
 * checked against an expected affected-row count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.DatabaseDesigns;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Databases.Edit.LiveModels
{
    public class LiveStreams : ILiveStreams
    {
        public LiveStreams(IWrappedSqlConnection sqlConnection)
        {
            SqlConnection = sqlConnection;
        }

        IWrappedSqlConnection SqlConnection { get; }

        public Result UpdateName(Guid globalId, StreamName name)
        {
            const string sql = "UPDATE [Streams] SET [Name] = @name WHERE [GlobalID] = @globalId";
            var parameters = new DbParameter[]
            {
                new SqlParameter("@name", name.ToString()),
                new SqlParameter("@globalId", SqlDbType.UniqueIdentifier) {Value = globalId}
            };

            var rowsAffected = SqlConnection.ExecuteSqlCommand(sql, parameters);
            // Exactly one row must change. Zero means the identifier is unknown, and the failure
            // message carries the count.
            if (rowsAffected != 1)
            {
                return Result.Failure($"{rowsAffected} rows were affected when updating the name of stream '{globalId}' to '{name}'. Expected 1.");
            }

            return Result.Success();
        }

        /// <summary>
        /// This method does not call AddSortOrderColumnIfMissing, so the Streams table must already
        /// have a SortOrder column.
        /// </summary>
        public Result Reorder(IEnumerable<Guid> ordering)
        {
            var execResult = 0;
            var globalIds = ordering.ToList();
            // The index in the list becomes the position, so [X, Y] writes 0 for X and 1 for Y. An
            // empty list runs no statements and succeeds.
            for (int i = 0; i < globalIds.Count; i++)
            {
                const string sql = "UPDATE [Streams] SET [SortOrder] = @position WHERE [GlobalID] = @globalId";
                var parameters = new DbParameter[]
                {
                    new SqlParameter("@position", i),
                    new SqlParameter("@globalId", SqlDbType.UniqueIdentifier) {Value = globalIds[i]}
                };

                execResult += SqlConnection.ExecuteSqlCommand(sql, parameters);
            }

            // The sum of affected rows must equal the number of identifiers. A shortfall returns a
            // failure, but the updates already made remain.
            if (execResult != globalIds.Count)
            {
                return Result.Failure($"{execResult} rows were affected when reordering streams. Expected {globalIds.Count}.");
            }

            return Result.Success();
        }
    }
}
