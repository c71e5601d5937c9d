using System;
using System.ComponentModel;

namespace Dorlavex.Sync.Server.UploadSession;

/// <summary>
/// Converts the value objects of upload sessions (Vogen types with a TypeConverter) from and to
/// the text the sync tables store.
/// </summary>
internal static class StorageConversionExtensions
{
    /// <summary>
    /// The value object for stored text; throws when the text is not a valid value.
    /// </summary>
    public static T ToShared<T>(this string storedValue)
        where T : struct
    {
        var converter = TypeDescriptor.GetConverter(typeof(T));
        if (!converter.CanConvertFrom(typeof(string)))
        {
            throw new InvalidOperationException($"{typeof(T).Name} cannot be read from stored text.");
        }

        return (T)converter.ConvertFrom(storedValue);
    }

    /// <summary>
    /// The text stored for a value object.
    /// </summary>
    public static string ToStorage<T>(this T value)
        where T : struct
    {
        return (string)TypeDescriptor.GetConverter(typeof(T)).ConvertTo(value, typeof(string));
    }
}
