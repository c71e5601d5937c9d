/*
 * Turns any object into one log line and writes it at a chosen level. Log builds the text with
 * Describe, puts the message in front, then picks the method from the level. Describe lists
 * readable, non-indexed public instance properties through SafeGet and FormatValue and recurses
 * into collections, so a throwing getter or a nested list still yields text.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace Shared.Logging.Logger
{
    public static class LoggerExtensions
    {
        /// <summary>
        /// Writes an object (typically an event) at the given level as its type name followed by
        /// its public properties, after the message when one is given.
        /// </summary>
        public static void Log(this ILogger logger, object entry, LogLevel level, string message)
        {
            // A null logger makes this a silent no-op rather than a NullReferenceException.
            if (logger == null) return;

            var text = Describe(entry);
            // Example: the message "Saved" with a null entry gives "Saved: null".
            if (!string.IsNullOrEmpty(message))
                text = message + ": " + text;

            switch (level)
            {
                case LogLevel.Debug:
                    logger.Debug(text);
                    break;
                case LogLevel.Info:
                    logger.Info(text);
                    break;
                case LogLevel.Warn:
                    logger.Warn(text);
                    break;
                // Error and any value outside the enum both go to Error, so an out-of-range level
                // is never dropped.
                default:
                    logger.Error(text);
                    break;
            }
        }

        /// <summary>
        /// "TypeName { Name = value, ... }"; exceptions are written in full.
        /// </summary>
        public static string Describe(object entry)
        {
            if (entry == null) return "null";
            // Strings come back as they are, instead of being reflected over as "String { Length =
            // n }".
            if (entry is string s) return s;
            if (entry is Exception ex) return ex.ToString();

            var type = entry.GetType();
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .Select(p => p.Name + " = " + FormatValue(SafeGet(p, entry)));
            return type.Name + " { " + string.Join(", ", properties) + " }";
        }

        private static object SafeGet(PropertyInfo property, object entry)
        {
            try
            {
                return property.GetValue(entry);
            }
            catch (Exception e)
            {
                // A getter that throws shows as its exception type name, e.g.
                // "<InvalidOperationException>", and does not abort the whole description.
                return "<" + e.GetType().Name + ">";
            }
        }

        private static string FormatValue(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                // Strings are matched before IEnumerable so they are not split into characters.
                case string s:
                    return s;
                case Exception e:
                    return e.ToString();
                case IEnumerable items:
                    // Each element is formatted recursively, so a list holding 1 and 2 becomes
                    // "[1, 2]".
                    return "[" + string.Join(", ", items.Cast<object>().Select(FormatValue)) + "]";
                default:
                    // The invariant culture keeps numbers identical whatever the thread culture,
                    // e.g. 1.5 stays "1.5".
                    return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
