using System;
using System.Globalization;

namespace Dorlavex.Sync.CrossRuntime.Normalizers
{
    /// <summary>
    /// Numbers, written in the invariant culture: F as read (round-trip), N{k} and M{k} rounded to
    /// k decimals, N, M, N0, M0 and NB rounded to whole numbers, all away from zero at the
    /// midpoint. "1,234.5" and "1e3" are read; "abc" is invalid.
    /// </summary>
    public class NumberDataNormalizer : IDataNormalizer
    {
        public string Normalize(string value, string dataType, Action onInvalidValue = null)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            if (dataType.StartsWith("F", StringComparison.OrdinalIgnoreCase))
            {
                if (double.TryParse(value.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var d)
                    || double.TryParse(value.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out d))
                {
                    return d.ToString("R", CultureInfo.InvariantCulture);
                }

                onInvalidValue?.Invoke();
                return string.Empty;
            }

            var decimals = GetDecimals(dataType);
            var result = Utilities.ConvertFloatToDecimal(value, decimals);
            if (result == null)
            {
                onInvalidValue?.Invoke();
                return string.Empty;
            }

            return result;
        }

        private static int GetDecimals(string dataType) =>
            dataType.Length > 1 && int.TryParse(dataType.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out var decimals)
                ? decimals
                : 0;
    }
}
