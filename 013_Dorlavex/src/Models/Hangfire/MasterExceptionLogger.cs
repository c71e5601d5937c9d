/*
 * Forwards exceptions to the shared Hangfire base logger, always passing true as its final
 * argument.
 */
using System;

namespace Dorlavex.Models.Hangfire
{
    public class MasterExceptionLogger : IMasterExceptionLogger
    {
        public void LogException(Exception exception, string component, string masterSqlConnectionString)
        {
            Dorlavex.Hangfire.Base.LogException(exception, component, masterSqlConnectionString, true);
        }
    }
}
