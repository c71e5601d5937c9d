// Stand-in for Oracle.ManagedDataAccess.Client.OracleException (ODP.NET, not served here): the error
// a connection raises when no Oracle server answers.
using System;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    [Serializable]
    public sealed class OracleException : DbException
    {
        internal OracleException(int number, string message)
            : base($"ORA-{number:00000}: {message}")
        {
            Number = number;
        }

        public int Number { get; }
    }
}
