/*
 * Returns a nullable enum's declared name, or null when the value is null or has no name.
 */
using System;

namespace Dorlavex.Rebates.Domain.Helpers
{
    public class EnumHelper
    {
        public static string GetEnumName<T>(T? value)
            where T : struct, Enum
        {
            return value == null ? null : Enum.GetName(typeof(T), value);
        }
    }
}
