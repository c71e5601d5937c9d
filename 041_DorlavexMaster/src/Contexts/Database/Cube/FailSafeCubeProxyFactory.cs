/*
 * Chooses which cube proxy to hand out for a named database. If the database exists and the master
 * connection can switch to it, the result is a FailSafeCubeProxy over that connection. Otherwise,
 * or on any exception, the result is a NoOpCubeProxy.
 */
using System;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Contexts.Database.Cube
{
    public class FailSafeCubeProxyFactory : IFailSafeCubeProxyFactory
    {
        public IFailSafeCubeProxy CreateFromMasterSqlConnection(string databaseName, IWrappedSqlConnection wrappedMasterDBConnection, IApplicationErrorLogger errorLogger = null)
        {
            try
            {
                var databaseExists = wrappedMasterDBConnection.DatabaseExists(databaseName);

                if (databaseExists)
                {
                    // The caller's connection object itself is switched to the cube database and
                    // opened, and that same object is then given to the proxy.
                    wrappedMasterDBConnection.ChangeDatabaseAndOpen(databaseName);
                    return new FailSafeCubeProxy(databaseName, wrappedMasterDBConnection, errorLogger);
                }
            }
            catch (Exception ex)
            {
                // errorLogger is optional here, so the log call is skipped when it is null.
                errorLogger?.Log(ex, "Unable to create FailSafeCubeProxy.");
                return new NoOpCubeProxy();
            }

            // Reached when the database does not exist.
            return new NoOpCubeProxy();
        }
    }
}
