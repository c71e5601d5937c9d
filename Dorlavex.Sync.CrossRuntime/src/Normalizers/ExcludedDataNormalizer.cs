using System;

namespace Dorlavex.Sync.CrossRuntime.Normalizers
{
    /// <summary>
    /// Excluded columns ("X", "X:{source type}") carry no data: every value becomes empty.
    /// </summary>
    public class ExcludedDataNormalizer : IDataNormalizer
    {
        public string Normalize(string value, string dataType, Action onInvalidValue = null) => string.Empty;
    }
}
