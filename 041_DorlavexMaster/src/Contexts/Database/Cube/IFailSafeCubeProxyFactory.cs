/*
 * Creates an IFailSafeCubeProxy for one named database over an existing wrapped master SQL
 * connection. The error logger is optional and defaults to null.
 */
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Contexts.Database.Cube
{
    public interface IFailSafeCubeProxyFactory
    {
        IFailSafeCubeProxy CreateFromMasterSqlConnection(string databaseName,
            IWrappedSqlConnection wrappedMasterDBConnection, IApplicationErrorLogger errorLogger = null);
    }

}
