/*
 * Returns a database's profit and loss account codes, worked out from its metadata.
 */
using System.Collections.Generic;

namespace Dorlavex.FS
{
    public interface IStatementAccountService
    {
        IEnumerable<string> GetProfitAndLossAccountCodes(Database.Metadata.DatabaseMetadata databaseMetadata);
    }
}
