/*
 * Records an exception with a component name, using a master SQL connection string.
 */
using System;

namespace Dorlavex.Models.Hangfire
{
    public interface IMasterExceptionLogger
    {
        void LogException(Exception exception, string component, string masterSqlConnectionString);
    }
}
