/*
 * Creates a database user for an existing server login on whichever database the given connection
 * is open to. It skips this when a user with that name already has database access there. A new
 * user always gets the reader role, and unless read-only is requested it also gets the writer and
 * schema-change roles. An existing user is left untouched apart from a logged warning, so its
 * roles are not brought in line with the read-only flag. Each SQL statement runs directly on the
 * held connection, in order.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using NLog;
using Shared;
using Shared.Sql;
using Connection_IWrappedDBConnection = Shared.Sql.Connection.IWrappedDBConnection;

namespace Dorlavex.Master.Helpers.Installation;

public class CurrentConnectionUserSetUpService
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    public CurrentConnectionUserSetUpService(Connection_IWrappedDBConnection connection)
    {
        Connection = connection;
    }

    private Connection_IWrappedDBConnection Connection { get; }

    public void CreateUser(string loginName, bool isReadOnly)
    {
        // The login name goes into the SQL text through Identifier.Create rather than as raw text.
        // The same value serves as both the user name and the login name.
        var loginSql = Identifier.Create(loginName);
        var databaseName = Connection.DatabaseName;
        // Only users with database access are listed. A user that exists without access is
        // therefore not found, and creation is attempted for it.
        var existingUsers = Connection.List<string>("SELECT [name] FROM [sysusers] WHERE [hasdbaccess] = 1");

        Logger.Info("Attempting to grant {sqlUsername} access to database {database.name}", loginName, databaseName);

        // The match uses default string equality, so it is case-sensitive whatever the server's
        // collation is.
        if (existingUsers.Contains(loginName))
        {
            Logger.Warn("User {username} already exists for database {database.name}", loginName, databaseName);
        }
        else
        {
            Logger.Info("Creating user {username} for database {database.name}", loginName, databaseName);

            // The user must exist before the role statements below add it as a member. Running
            // them first would fail.
            Connection.ExecuteSqlCommand($"CREATE USER {loginSql} FOR LOGIN {loginSql}");
            
            Connection.ExecuteSqlCommand($"ALTER ROLE [db_datareader] ADD MEMBER {loginSql}");

            if (!isReadOnly)
            {
                Connection.ExecuteSqlCommand($"ALTER ROLE [db_ddladmin] ADD MEMBER {loginSql}");
                Connection.ExecuteSqlCommand($"ALTER ROLE [db_datawriter] ADD MEMBER {loginSql}");
            }

            Logger.Info("User {username} created for database {database.name}", loginName, databaseName);
        }

        Logger.Info("Successfully granted {sqlUsername} access to database {database.name}", loginName, databaseName);
    }
}
