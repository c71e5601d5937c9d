// Stand-in for Oracle.ManagedDataAccess.Client.OracleCommandBuilder (ODP.NET, not served here): only
// QuoteIdentifier, which wraps a name in double quotes and doubles any double quote inside it, as Oracle does.
using System;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleCommandBuilder
    {
        public string QuoteIdentifier(string unquotedIdentifier)
        {
            if (unquotedIdentifier == null) throw new ArgumentNullException(nameof(unquotedIdentifier));
            return "\"" + unquotedIdentifier.Replace("\"", "\"\"") + "\"";
        }
    }
}
