/*
 * Reads and writes the next-gen option values of a built database, and grants it the NextGenReader
 * permissions, addressing the database only by ID. Each public method resolves the ID to a name
 * through the EFDatabase set and opens a new connection for that one call. It then runs a single
 * facade operation or the permissions granter on that connection and disposes it. No connection is
 * kept between calls, so separate reads and writes each use their own connection.
 */
using System;
using System.Data.Entity;
using CSharpFunctionalExtensions;
using Dorlavex.Database.Options;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Entities;
using Shared.ContextHelpers;
using Shared.Sql.Connection;

namespace Dorlavex.Master.BuiltDatabase
{
    public class NextGenDatabaseIntegrationService : INextGenDatabaseIntegrationService
    {
        private IAnyDbConnectionFactory ConnectionFactory { get; }

        private DbSet<EFDatabase> Databases { get; }

        public NextGenDatabaseIntegrationService(DbSet<EFDatabase> databases, IAnyDbConnectionFactory connectionFactory)
        {
            Databases = databases;
            ConnectionFactory = connectionFactory;
        }

        public void AddNextGenPermissionsToDatabase(int databaseID)
        {
            CubeSqlConnectionCommand(databaseID,
                sqlConnection =>
                {
                    //creates the NextGenReader user if it doesn't exist and
                    //gives NextGenReader permission to execute psp_DropNextGenReaderUser
                    var nextGenPermissionsGranter = new NextGenPermissionsGranter(sqlConnection);
                    // Any failure inside the granter surfaces as its wrapping Exception, and the
                    // using block still disposes the connection.
                    nextGenPermissionsGranter.Execute();
                });
        }

        public void DeleteNextGenBuildVersion(int databaseID)
        {
            CubeSqlConnectionCommand(databaseID, sqlConnection =>
            {
                var databaseOption = new DatabaseNextGenBuildVersionFacade(sqlConnection);
                // Removes the option itself rather than storing an empty value.
                databaseOption.DeleteValue();
            });
        }

        public DateTime? GetModifiedOn(int databaseID)
        {
            return CubeSqlConnectionQuery(databaseID, sqlConnection =>
            {
                var databaseOption = new DatabaseModifiedOnFacade(sqlConnection);
                // This reads DatabaseModifiedOnFacade, a different option from the one
                // GetPostBuildModifiedOn reads.
                return databaseOption.GetValue();
            });
        }

        public Maybe<long> GetNextGenBuildVersion(int databaseID)
        {
            return CubeSqlConnectionQuery(databaseID, sqlConnection =>
            {
                var databaseOption = new DatabaseNextGenBuildVersionFacade(sqlConnection);
                // Maybe<long> lets a caller tell a missing version apart from a stored one.
                return databaseOption.GetValue();
            });
        }

        public NextGenETLType GetNextGenETLType(int databaseID)
        {
            return CubeSqlConnectionQuery(databaseID, sqlConnection =>
            {
                var databaseOption = new DatabaseNextGenETLTypeFacade(sqlConnection);
                // A database with no stored type yields NextGenETLType.Unknown, through the
                // facade's null handling.
                return databaseOption.GetValue();
            });
        }

        public DateTime? GetPostBuildModifiedOn(int databaseID)
        {
            return CubeSqlConnectionQuery(databaseID, sqlConnection =>
            {
                var databaseOption = new DatabasePostBuildModifiedOnFacade(sqlConnection);
                return databaseOption.GetValue();
            });
        }

        public void SetNextGenBuildVersion(int databaseID, long version)
        {
            CubeSqlConnectionCommand(databaseID, sqlConnection =>
            {
                var databaseOption = new DatabaseNextGenBuildVersionFacade(sqlConnection);
                databaseOption.SetValue(version);
            });
        }

        public void SetNextGenETLType(int databaseID, NextGenETLType nextGenETLType)
        {
            CubeSqlConnectionCommand(databaseID, sqlConnection =>
            {
                var databaseOption = new DatabaseNextGenETLTypeFacade(sqlConnection);
                databaseOption.SetValue(nextGenETLType);
            });
        }

        private IWrappedSqlConnection CreateSqlConnection(int databaseID)
        {
            // Throws if the database ID doesn't exist.
            string databaseName = Databases.FindOrThrowNotFound(databaseID).Name;
            // The connection factory receives the Name stored on the EFDatabase row.
            return ConnectionFactory.CreateSqlConnection(databaseName);
        }

        private void CubeSqlConnectionCommand(int databaseID, Action<IWrappedSqlConnection> func)
        {
            // The using block disposes the connection even when the callback throws.
            using (var cubeSqlConnection = CreateSqlConnection(databaseID))
            {
                func.Invoke(cubeSqlConnection);
            }
        }

        private T CubeSqlConnectionQuery<T>(int databaseID, Func<IWrappedSqlConnection, T> func)
        {
            using (var cubeSqlConnection = CreateSqlConnection(databaseID))
            {
                // The connection is disposed as soon as this returns, so a callback must not hand
                // back anything that still reads from it later, such as a lazy sequence.
                return func.Invoke(cubeSqlConnection);
            }
        }
    }
}
