/*
 * Hands out BuiltDatabase objects, each with its own connection. GetBuiltDatabase passes
 * NewDedicatedConnectionFactory, which takes a fresh connection from the injected factory,
 * switches it to the named database and opens it.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Helpers.DatabaseBuild.Steps;
using Dorlavex.Master.Helpers.Installation;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Entities;
using Shared.Sql;
using Shared.Sql.Connection;
using CSharpFunctionalExtensions;
using System;
using System.Data.SqlClient;
using NLog;

namespace Dorlavex.Master.BuiltDatabase
{
    internal class BuiltDatabaseService : IBuiltDatabaseService
    {
        public BuiltDatabaseService(Func<IWrappedDBConnection> newSyncConnectionFactory)
        {
            // A null factory fails here rather than at the first GetBuiltDatabase call.
            NewSyncConnectionFactory = newSyncConnectionFactory ?? throw new ArgumentNullException(nameof(newSyncConnectionFactory));
        }

        private Func<IWrappedDBConnection> NewSyncConnectionFactory { get;  }

        public IBuiltDatabase GetBuiltDatabase(string databaseName)
        {
            return new BuiltDatabase(databaseName, NewDedicatedConnectionFactory);
        }

        private IWrappedDBConnection NewDedicatedConnectionFactory(string databaseName)
        {
            var connection = NewSyncConnectionFactory.Invoke();

            connection.ChangeDatabaseAndOpen(databaseName);

            // The BuiltDatabase that receives this opened connection owns it and disposes it.
            return connection;
        }
    }
}
