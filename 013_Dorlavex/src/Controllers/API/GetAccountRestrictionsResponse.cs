/*
 * A response shape that pairs a sequence of account restrictions with a sequence of column names.
 */
using System.Collections.Generic;

namespace Dorlavex.Controllers.API
{
    public class GetAccountRestrictionsResponse
    {
        public IEnumerable<Databases.AccountRestrictions> AccountRestrictions { get; set; }
        public IEnumerable<string> ColumnNames { get; set; }
    }
}
