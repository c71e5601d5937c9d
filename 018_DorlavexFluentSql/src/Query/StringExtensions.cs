/*
 * Turns a plain string into an OrderedIdentifier with a sort direction. Asc and Desc call
 * Ascending and Descending, so a change to those two also changes the short forms.
 */
using Dorlavex.FluentSql.DataDefinition;

namespace Dorlavex.FluentSql.Query
{
    public static class StringExtensions
    {
        public static OrderedIdentifier Ascending(this string value)
        {
            return new OrderedIdentifier(value, SortOrder.Ascending);
        }

        public static OrderedIdentifier Asc(this string value)
        {
            return value.Ascending();
        }

        public static OrderedIdentifier Descending(this string value)
        {
            return new OrderedIdentifier(value, SortOrder.Descending);
        }

        public static OrderedIdentifier Desc(this string value)
        {
            return value.Descending();
        }
    }
}
