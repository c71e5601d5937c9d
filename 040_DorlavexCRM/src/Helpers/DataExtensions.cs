using System;
using System.Collections.Generic;

namespace Dorlavex.CRM.Helpers
{
    /// <summary>
    /// Groups of .NET type names, as a reader's schema table gives them for its columns
    /// (DataType.Name), by how grid filter values for such a column are converted.
    /// </summary>
    internal static class DataExtensions
    {
        /// <summary>
        /// Columns whose filter values are parsed as booleans (SQL bit).
        /// </summary>
        public static readonly HashSet<string> BooleanTypes = new HashSet<string>
        {
            nameof(Boolean)
        };

        /// <summary>
        /// Columns whose filter values are sent as UTC ISO 8601 date-time text (SQL date, datetime,
        /// datetime2, smalldatetime, datetimeoffset).
        /// </summary>
        public static readonly HashSet<string> DateTypes = new HashSet<string>
        {
            nameof(DateTime),
            nameof(DateTimeOffset)
        };
    }
}
