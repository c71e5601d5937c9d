/*
 * Makes sure the NextGenReader user exists in the connected database, then installs
 * psp_DropNextGenReaderUser, a procedure that NextGenReader may execute to drop that same user.
 * The user is created first because the script's GRANT names it.
 */
using NLog;
using System;
using Dorlavex.Master.Helpers.Installation;
using Shared.Sql.Connection;

namespace Dorlavex.Master.BuiltDatabase
{
    internal class NextGenPermissionsGranter
    {
        public NextGenPermissionsGranter(IWrappedSqlConnection connectionToDatabase)
        {
            SqlConnection = connectionToDatabase;
        }

        public IWrappedSqlConnection SqlConnection { get; }
        public const string NEXT_GEN_LOGIN_NAME = "NextGenReader";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public void Execute()
        {
            try
            {
                var setUpService = new CurrentConnectionUserSetUpService(SqlConnection);

                setUpService.CreateUser(NEXT_GEN_LOGIN_NAME, true);

                Logger.Info("Adding stored procedure for dropping user {Username} for database {DatabaseName}", NEXT_GEN_LOGIN_NAME, SqlConnection.DatabaseName);

                SqlConnection.ExecuteScript(GenerateSql());
            }
            catch (Exception ex)
            {
                // Any failure, whether from user creation or from the script, is rethrown as one
                // Exception with the original kept as the inner exception.
                throw new Exception("Giving access to NextGenReader has failed.", ex);            
            }
        }

        private static string GenerateSql()
        {
            string storedProcedure = "psp_DropNextGenReaderUser";

            // GO splits the script into batches because CREATE PROCEDURE must start its own batch;
            // EXECUTE AS SELF runs DROP USER as the procedure's creator, not the caller.
            return @"
IF EXISTS (SELECT * FROM sysobjects WHERE name = '" + storedProcedure + @"')
    DROP PROCEDURE " + storedProcedure + @"
GO

CREATE PROCEDURE " + storedProcedure + @"
WITH EXECUTE AS SELF
AS
    IF USER_ID('NextGenReader') IS NOT NULL DROP USER NextGenReader
GO

GRANT EXECUTE
    ON OBJECT::" + storedProcedure + @"
    TO NextGenReader;
GO
";
        }
    }
}
