/*
 * Renders a Guid as a quoted text literal and lets a Guid be aliased directly.
 */
using System;

namespace Dorlavex.FluentSql.Expression.Literal
{
    public class UniqueIdentifierExpression : LiteralExpression
    {
        private readonly Guid? _value;

        internal UniqueIdentifierExpression(Guid value)
        {
            _value = value;
        }

        public override string SQL
        {
            get
            {
                if (!_value.HasValue)
                    return Null.Value.SQL;

                // A Guid's default string form is 32 lowercase hex digits in five hyphen-separated
                // groups, without braces, wrapped here in single quotes.
                return $"'{_value.Value}'";
            }
        }
    }

    public static class UniqueIdentifierExtensions
    {
        public static AliasedExpression As(this Guid value, Identifier alias)
        {
            return new UniqueIdentifierExpression(value).As(alias);
        }
    }
}
