/*
 * Maps common yes/no spellings to the two part-file values "TRUE" and "FALSE".
 */
using System;

namespace Dorlavex.Sync.CrossRuntime.Normalizers
{
    /// <summary>
    /// Booleans, written as "TRUE" or "FALSE". Read, ignoring case: true/false, 1/0, yes/no, y/n.
    /// </summary>
    public class BooleanDataNormalizer : IDataNormalizer
    {
        public string Normalize(string value, string dataType, Action onInvalidValue = null)
        {
            // Blank input is a missing value, not an invalid one, so the callback is not called.
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            // Trimming and upper-casing first lets padded or lower-case input match: " yes "
            // becomes "YES" and gives "TRUE".
            switch (value.Trim().ToUpperInvariant())
            {
                case "TRUE":
                case "1":
                case "YES":
                case "Y":
                    return "TRUE";
                case "FALSE":
                case "0":
                case "NO":
                case "N":
                    return "FALSE";
                default:
                    onInvalidValue?.Invoke();
                    return string.Empty;
            }
        }
    }
}
