using System.Collections.Generic;
using System.Linq;
using Shared;
using Shared.Sql;

namespace Dorlavex.Master.Helpers.Installation;

/// <summary>
/// Helper methods for performing DB tasks when configuring permissions
/// </summary>
public class SqlServerFacade : IDbServerFacade
{

    public SqlServerFacade(
        IPrivilegedDbConnectionFactory privilegedDbConnectionFactory,
        SqlServerLoginService sqlServerLoginService,
        MultiDatabaseUserSetUpService multiDatabaseUserSetUpService)
    {
        PrivilegedDbConnectionFactory = privilegedDbConnectionFactory;
        SqlServerLoginService = sqlServerLoginService;
        MultiDatabaseUserSetUpService = multiDatabaseUserSetUpService;
    }

    private IPrivilegedDbConnectionFactory PrivilegedDbConnectionFactory { get; }
    private SqlServerLoginService SqlServerLoginService { get; }
    private MultiDatabaseUserSetUpService MultiDatabaseUserSetUpService { get; }

    /// <summary>
    /// Sets up the login/users and permissions defined in the object.
    /// </summary>
    /// <param name="dbUser">Object describing the user and permissions to do.</param>
    public void SetUp(DbUser dbUser)
    {
        // The login must exist before database users can be mapped to it, and users must exist
        // before permissions are granted to them.
        SqlServerLoginService.CreateLoginOrUpdatePassword(dbUser);
        MultiDatabaseUserSetUpService.TryConfigureUserForPermittedDatabases(dbUser);
        MultiDatabaseUserSetUpService.TryPerformPermissions(dbUser);
    }

    /// <summary>
    /// Retrieves all databases from the server
    /// </summary>
    public IList<string> GetAllDatabaseNames()
    {
        // Reads from the server master connection, so every database on the server is listed, not
        // just permitted ones.
        using var connection = PrivilegedDbConnectionFactory.CreateServerMasterSqlConnection();
        return connection.List<string>("select name from sys.databases").ToList();
    }
}
