/*
 * Applies measure edits to the live database, where each measure is a row in the Functions table
 * keyed by GlobalID. A rename first renames any Scalar row joined by the measure's current name,
 * then renames the Functions row, also resetting its Source when a scalar matched. A calculation
 * update writes Source directly. A reorder makes sure a SortOrder column exists, then writes each
 * measure's position into it. Each operation compares the affected row count with what it expects
 * and returns a failure carrying the count when they differ.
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
    public class LiveMeasures : ILiveMeasures
    {
        public LiveMeasures(IWrappedSqlConnection sqlConnection)
        {
            SqlConnection = sqlConnection;
        }

        IWrappedSqlConnection SqlConnection { get; }

        public Result UpdateName(Guid globalId, MeasureName name)
        {
            // Scalars might not exist, but if changing the name from
            // a scalar, need to ensure the Scalar row is updated to match
            // the new name.
            const string scalarSql =
                "UPDATE s SET [Name] = @name from [Scalar] s JOIN [Functions] f ON s.[Name] = f.[Name] " +
                "WHERE f.[GlobalID] = @globalId";
            // The Scalar update must run before the Functions rename. The join matches Scalar rows
            // on the measure's current name, which no longer matches once Functions.Name has
            // changed.
            var scalarParams = new DbParameter[]
            {
                new SqlParameter("@name", name.ToString()),
                new SqlParameter("@globalId", SqlDbType.UniqueIdentifier) {Value = globalId}
            };
            var scalarRowsAffected = SqlConnection.ExecuteSqlCommand(scalarSql, scalarParams);
            // Zero rows is normal because the measure has no scalar. More than one returns a
            // failure before Functions is touched, although those Scalar rows have already been
            // renamed.
            if (scalarRowsAffected > 1)
            {
                return Result.Failure($"{scalarRowsAffected} rows were affected when updating the scalar name of '{globalId}' to '{name}'. Expected no more than 1.");
            }

            // When a scalar row was renamed, Source is set to the new name in parentheses, so
            // renaming to Revenue gives Source (Revenue). Only this fixed fragment is spliced into
            // the SQL; the name itself stays a parameter.
            var sourceUpdate = scalarRowsAffected == 1 ? ", [Source] = '(' + @name + ')'" : "";
            var functionSql = $"UPDATE [Functions] SET [Name] = @name{sourceUpdate} WHERE [GlobalID] = @globalId";
            var functionParams = new DbParameter[]
            {
                new SqlParameter("@name", name.ToString()),
                new SqlParameter("@globalId", SqlDbType.UniqueIdentifier) {Value = globalId}
            };
            var functionRowsAffected = SqlConnection.ExecuteSqlCommand(functionSql, functionParams);
            if (functionRowsAffected != 1)
            {
                return Result.Failure($"{functionRowsAffected} rows were affected when updating the name of measure '{globalId}' to '{name}'. Expected 1.");
            }

            return Result.Success();
        }

        public Result UpdateCalculation(Guid globalId, MeasureCalculation calculation)
        {
            // Replaces the whole Source text with the calculation's string form. Unlike
            // UpdateName, it leaves Scalar rows alone.
            const string sql = "UPDATE [Functions] SET [Source] = @calculation WHERE [GlobalID] = @globalId";
            var parameters = new DbParameter[]
            {
                new SqlParameter("@calculation", calculation.ToString()),
                new SqlParameter("@globalId", SqlDbType.UniqueIdentifier) {Value = globalId}
            };

            var rowsAffected = SqlConnection.ExecuteSqlCommand(sql, parameters);
            if (rowsAffected != 1)
            {
                return Result.Failure($"{rowsAffected} rows were affected when updating the name of measure '{globalId}' to '{calculation}'. Expected 1.");
            }

            return Result.Success();
        }

        public Result Reorder(IEnumerable<Guid> ordering)
        {
            // Runs before the loop so that the SortOrder column exists when the updates write to
            // it.
            SqlConnection.AddSortOrderColumnIfMissing("Functions");

            var execResult = 0;
            var globalIds = ordering.ToList();
            // Positions are zero-based in list order, so the ordering [A, B, C] writes 0, 1 and 2.
            // Each update is a separate statement.
            for (int i = 0; i < globalIds.Count; i++)
            {
                const string sql = "UPDATE [Functions] SET [SortOrder] = @position WHERE [GlobalID] = @globalId";
                var parameters = new DbParameter[]
                {
                    new SqlParameter("@position", i),
                    new SqlParameter("@globalId", SqlDbType.UniqueIdentifier) {Value = globalIds[i]}
                };

                execResult += SqlConnection.ExecuteSqlCommand(sql, parameters);
            }

            // Each identifier should match exactly one row. With three identifiers where one is
            // unknown, the sum is 2 and the method fails, but the other two rows keep their new
            // positions. An empty ordering sums to 0 and succeeds, after the column has still been
            // ensured.
            if (execResult != globalIds.Count)
            {
                return Result.Failure($"{execResult} rows were affected when reordering measures. Expected {globalIds.Count}.");
            }

            return Result.Success();
        }
    }
}
