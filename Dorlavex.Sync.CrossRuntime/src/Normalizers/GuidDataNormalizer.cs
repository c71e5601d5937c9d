/*
 * Checks that a cell holds a GUID and rewrites it in one canonical layout.
 */
using System;

namespace Dorlavex.Sync.CrossRuntime.Normalizers
{
    /// <summary>
    /// Unique identifiers ("UI"), written as 32 lower-case hex digits with hyphens.
    /// </summary>
    public class GuidDataNormalizer : IDataNormalizer
    {
        public string Normalize(string value, string dataType, Action onInvalidValue = null)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            // Braced, parenthesised or unhyphenated input is accepted and rewritten with hyphens
            // by the "D" format.
            if (Guid.TryParse(value.Trim(), out var guid))
            {
                return guid.ToString("D");
            }

            onInvalidValue?.Invoke();
            return string.Empty;
        }
    }
}
