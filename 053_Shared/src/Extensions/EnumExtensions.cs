using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Shared.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the value's [Description] attribute, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name);
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? name;
        }

        /// <summary>
        /// The enum value whose name, or whose [Description] text, equals the string (ignoring
        /// case); null when none does.
        /// </summary>
        public static T? GetEnumValue<T>(this string text) where T : struct, Enum
        {
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                if (string.Equals(value.ToString(), text, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(((Enum)(object)value).GetDescription(), text, StringComparison.OrdinalIgnoreCase))
                {
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// An enum's names with their numeric values.
        /// </summary>
        public static Dictionary<string, int> AsEnumNamesDictionary(this Type enumType)
        {
            if (!enumType.IsEnum)
                throw new ArgumentException($"{enumType.Name} is not an enum.", nameof(enumType));
            return Enum.GetNames(enumType).ToDictionary(n => n, n => Convert.ToInt32(Enum.Parse(enumType, n)));
        }
    }
}
