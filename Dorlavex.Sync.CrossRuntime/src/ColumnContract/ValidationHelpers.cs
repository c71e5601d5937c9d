using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Dorlavex.Sync.CrossRuntime.ColumnContract
{
    /// <summary>
    /// The rules a column contract must meet before data is loaded, shared by the sync client and
    /// the server.
    /// </summary>
    public static class ValidationHelpers
    {
        /// <summary>
        /// The largest widths the SQL types take: VARCHAR(8000), NVARCHAR(4000) and the scale of
        /// NUMERIC(18, s).
        /// </summary>
        private const int MAX_TEXT_LENGTH = 8000;
        private const int MAX_UNICODE_TEXT_LENGTH = 4000;
        private const int MAX_NUMERIC_SCALE = 18;

        private static readonly Regex TypeWithNumberRegex = new Regex(@"^(T|U|N|M)(\d+)$", RegexOptions.Compiled);
        private static readonly Regex DateTypeRegex = new Regex(@"^D[0-9A-Z]*$", RegexOptions.Compiled);

        /// <summary>
        /// True for the sync data type codes: B, F, NB, UI, C, P, X, N/M with an optional scale of
        /// at most 18, T with an optional length of 1 to 8000, U with an optional length of 1 to
        /// 4000, and D followed by upper-case letters or digits. Codes are case-sensitive; null or
        /// empty is false.
        /// </summary>
        public static bool ValidateColumnType(string type)
        {
            if (string.IsNullOrEmpty(type))
            {
                return false;
            }

            switch (type)
            {
                case "B":
                case "F":
                case "N":
                case "M":
                case "NB":
                case "T":
                case "U":
                case "UI":
                case "C":
                case "P":
                case "X":
                    return true;
            }

            if (DateTypeRegex.IsMatch(type))
            {
                return true;
            }

            var match = TypeWithNumberRegex.Match(type);
            if (!match.Success || !int.TryParse(match.Groups[2].Value, out var number))
            {
                return false;
            }

            switch (match.Groups[1].Value)
            {
                case "T":
                    return number >= 1 && number <= MAX_TEXT_LENGTH;
                case "U":
                    return number >= 1 && number <= MAX_UNICODE_TEXT_LENGTH;
                default:
                    return number <= MAX_NUMERIC_SCALE;
            }
        }

        /// <summary>
        /// Maps the index of each invalid column to the first rule it breaks, in this order: a
        /// blank name (BlankColumn), a name already used by an earlier column ignoring case and
        /// surrounding spaces (DuplicateColumnNames), type "X" (Excluded), a type "X:{source type}"
        /// (UnsupportedX), any other type that is not a sync data type (InvalidDataType). Valid
        /// columns are not in the map.
        /// </summary>
        public static Dictionary<int, InvalidColumnReason> ValidateColumns(this IList<IColumnContract> columns)
        {
            var result = new Dictionary<int, InvalidColumnReason>();
            var seenNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            for (var i = 0; i < columns.Count; i++)
            {
                var column = columns[i];

                if (string.IsNullOrWhiteSpace(column.Name))
                {
                    result[i] = InvalidColumnReason.BlankColumn;
                }
                else if (!seenNames.Add(column.Name.Trim()))
                {
                    result[i] = InvalidColumnReason.DuplicateColumnNames;
                }
                else if (column.Type == "X")
                {
                    result[i] = InvalidColumnReason.Excluded;
                }
                else if (column.Type != null && column.Type.StartsWith("X:", StringComparison.Ordinal))
                {
                    result[i] = InvalidColumnReason.UnsupportedX;
                }
                else if (!ValidateColumnType(column.Type))
                {
                    result[i] = InvalidColumnReason.InvalidDataType;
                }
            }

            return result;
        }
    }
}
