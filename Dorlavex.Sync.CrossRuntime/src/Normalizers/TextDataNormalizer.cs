using System;
using System.Globalization;

namespace Dorlavex.Sync.CrossRuntime.Normalizers
{
    /// <summary>
    /// Text (T, U, C, P). Null gives an empty string. With truncateText, a T{n} or U{n} value
    /// longer than n characters is cut to n and onInvalidValue is called; "T" and "U" without a
    /// length are never cut.
    /// </summary>
    public class TextDataNormalizer : IDataNormalizer
    {
        public TextDataNormalizer(bool truncateText)
        {
            TruncateText = truncateText;
        }

        private bool TruncateText { get; }

        public string Normalize(string value, string dataType, Action onInvalidValue = null)
        {
            if (value == null)
            {
                return string.Empty;
            }

            if (TruncateText && TryGetMaxLength(dataType, out var maxLength) && value.Length > maxLength)
            {
                onInvalidValue?.Invoke();
                return value.Substring(0, maxLength);
            }

            return value;
        }

        private static bool TryGetMaxLength(string dataType, out int maxLength)
        {
            maxLength = 0;
            return dataType != null
                && dataType.Length > 1
                && (dataType[0] == 'T' || dataType[0] == 'U')
                && int.TryParse(dataType.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out maxLength);
        }
    }
}
