using System;

namespace Dorlavex.Sync.CrossRuntime.Normalizers
{
    /// <summary>
    /// Turns a raw cell value into the form the part files hold for its sync data type.
    /// </summary>
    public interface IDataNormalizer
    {
        /// <summary>
        /// A value that does not fit the type gives an empty string, after onInvalidValue is
        /// called. A blank value gives an empty string without it.
        /// </summary>
        string Normalize(string value, string dataType, Action onInvalidValue = null);
    }
}
