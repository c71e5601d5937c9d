using System;
using System.Collections.Generic;

namespace Dorlavex.ETL
{
    /// <summary>
    /// SQL Server matches column names without regard to case, so "Amount" and "AMOUNT" are the
    /// same column; the hash uses the same ordinal ignore-case rule.
    /// </summary>
    public class SqlColumnNameComparer : IEqualityComparer<SqlColumnName>
    {
        public bool Equals(SqlColumnName x, SqlColumnName y) =>
            StringComparer.OrdinalIgnoreCase.Equals(x.Value, y.Value);

        public int GetHashCode(SqlColumnName obj) =>
            StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Value);
    }
}
