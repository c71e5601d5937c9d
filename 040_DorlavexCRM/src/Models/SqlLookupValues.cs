/*
 * One batch of lookup rows with a HasMore flag. Rows is null until set.
 */
using System.Collections.Generic;

namespace Dorlavex.CRM.Models
{
    public class SqlLookupValues
    {
        public bool HasMore { get; set; }

        public IEnumerable<SqlLookupValue> Rows { get; set; }
    }
}
