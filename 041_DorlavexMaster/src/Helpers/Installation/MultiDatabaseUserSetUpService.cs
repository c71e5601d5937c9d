using System.Linq;
using NLog;
using Dorlavex.Master.Connections;
using Shared;
using Shared.Sql;

namespace Dorlavex.Master.Helpers.Installation;

/// <summary>
/// Sets users up on the applicable organisations.
/// </summary>
public class MultiDatabaseUserSetUpService
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public MultiDatabaseUserSetUpService(IAnyDbConnectionFactory privilegedDbConnectionFactory)
    {
        PrivilegedDbConnectionFactory = privilegedDbConnectionFactory;
    }

    private IAnyDbConnectionFactory PrivilegedDbConnectionFactory { get; }

    /// <summary>
    /// Attempts to configure the login as a user for the target databases via <see cref="CurrentConnectionUserSetUpService"/>.
    /// </summary>
    /// <param name="dbUser">Object describing the user to create and the databases it should be configured for.</param>
    public void TryConfigureUserForPermittedDatabases(IMultiDbUser dbUser)
    {
        // Each database is handled on its own connection, and a failure in one is logged without
        // stopping the rest.
        foreach (var permittedDatabase in dbUser.PermittedDatabases)
        {
            using var connection = PrivilegedDbConnectionFactory.CreateSqlConnection(permittedDatabase);
            {
                try
                {
                    new CurrentConnectionUserSetUpService(connection)
                        .CreateUser(dbUser.LoginName, dbUser.IsReadOnly);
                }
                catch (SqlExecutionException e)
                {
                    Logger.Warn(e,
                        "Failed to grant {sqlUsername} access to database {database.name}, access may need to be manually fixed.",
                        dbUser.LoginName, permittedDatabase);
                }
            }
        }
    }

    /// <summary>
    /// Performs the permissions requested by the <see cref="IPermissible"/> user.
    /// </summary>
    /// <param name="permissible">User to perform permissions for.</param>
    public void TryPerformPermissions(IPermissible permissible)
    {
        var loginSql = Identifier.Create(permissible.LoginName);
        // Grouping by database opens only one connection per database for all of its permissions.
        var dbAndPerms = permissible.Permissions.GroupBy(p => p.Database);
        
        foreach (var dbAndPerm in dbAndPerms)
        {
            using var connection = PrivilegedDbConnectionFactory.CreateSqlConnection(dbAndPerm.Key);
            {
                foreach (var permission in dbAndPerm)
                {
                    // Produces, for example, "grant select on dbo.Orders to [login]"; schema is
                    // inserted as given, while the login is identifier-wrapped.
                    var sql =
                        $"{permission.Type.ToString().ToLowerInvariant()} {permission.DmlMode.ToString().ToLowerInvariant()} on {permission.Schema}.{permission.Table} to {loginSql}";
                    
                    // Each statement fails on its own, so a missing table skips only that
                    // permission.
                    try
                    {
                        Logger.Info("Executing {sql}.", sql);
                        connection.ExecuteScript(sql);
                    }
                    catch (SqlExecutionException e)
                    {
                        Logger.Warn(e, "Failed to execute {sql}, access may need to be manually fixed.", sql);
                    }
                }
            }
        }
    }
}
