/*
 * Creates a SQL Server login or, when a login with that name already exists, resets its password,
 * using a privileged connection to the server's master database. CreateLoginOrUpdatePassword
 * checks whether the login exists first and takes exactly one path. Each path logs before and
 * after its change.
 */
using NLog;
using Dorlavex.Database;
using Shared;
using Shared.Sql;
using Shared.Sql.Connection;
namespace Dorlavex.Master.Helpers.Installation
{
    public class SqlServerLoginService
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public SqlServerLoginService(IPrivilegedDbConnectionFactory privilegedDbConnectionFactory)
        {
            PrivilegedDbConnectionFactory = privilegedDbConnectionFactory;
        }

        private IPrivilegedDbConnectionFactory PrivilegedDbConnectionFactory { get; }

        public void CreateLoginOrUpdatePassword(IDbServerLogin serverLogin)
        {
            // The using block disposes the connection on both the create path and the early-return
            // update path.
            using (var dbConnection = PrivilegedDbConnectionFactory.CreateServerMasterSqlConnection())
            {
                if (dbConnection.LoginExists(serverLogin.LoginName))
                {
                    UpdatePassword(dbConnection, serverLogin);
                    return;
                }
                CreateLogin(dbConnection, serverLogin);
            }
        }

        private void CreateLogin(IWrappedDBConnection dbConnection, IDbServerLogin login)
        {
            Logger.Info("Creating user login {Username}", login.LoginName);
            dbConnection.CreateLogin(login.LoginName, login.Password);
            Logger.Info("User login {Username} created", login.LoginName);
        }

        private void UpdatePassword(IWrappedDBConnection dbConnection, IDbServerLogin login)
        {
            var username = Identifier.Create(login.LoginName);
            // Single quotes are doubled so the password stays inside the N'...' literal; for
            // example it's becomes it''s. A null password stays null and interpolates as an empty
            // literal.
            var escapedPassword = login.Password?.Replace("'", "''");
            Logger.Info("User login {Username} already exists; setting password", login.LoginName);
            dbConnection.ExecuteScript($"alter login {username} with password = N'{escapedPassword}'");
            Logger.Info("User login {Username} password has been set", login.LoginName);
        }
    }
}
