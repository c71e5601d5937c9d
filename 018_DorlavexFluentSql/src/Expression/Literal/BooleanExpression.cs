/*
 * Renders a bool as a bit-style literal, 1 for true and 0 for false, and lets a bool be aliased
 * directly.
 */
namespace Dorlavex.FluentSql.Expression.Literal
{
    public class BooleanExpression : LiteralExpression
    {
        private readonly bool? _value;

        internal BooleanExpression(bool value)
        {
            _value = value;
        }

        public override string SQL
        {
            get
            {
                if (!_value.HasValue)
                    return Null.Value.SQL;

                return _value.Value ? "1" : "0";
            }
        }
    }

    public static class BooleanExtensions
    {
        /// <summary>
        /// Wraps the value in a literal before applying the alias.
        /// </summary>
        public static AliasedExpression As(this bool value, Identifier alias)
        {
            return new BooleanExpression(value).As(alias);
        }
    }
}
