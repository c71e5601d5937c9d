using System;

namespace Shared.Exceptions
{
    /// <summary>
    /// A database could not be reached or changed. DatabaseName names it when known.
    /// </summary>
    public class DatabaseAccessException : Exception
    {
        public DatabaseAccessException()
            : this((string)null)
        {
        }

        public DatabaseAccessException(string databaseName)
            : base(databaseName == null ? "The database could not be accessed." : $"The database {databaseName} could not be accessed.")
        {
            DatabaseName = databaseName;
        }

        public string DatabaseName { get; }
    }
}
