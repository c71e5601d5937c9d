/*
 * Extension methods that let int or long values start an expression chain. For example, 65.Char()
 * wraps 65 in a CharFunction, and NChar and Space work the same way. Each method has an int and a
 * long overload, and each returns an SQLExpression.
 */
using System;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public static class IntegerExtensions
    {
        public static SQLExpression Char(this int characterCode)
           => new CharFunction(characterCode);

        public static SQLExpression Char(this long characterCode)
            => new CharFunction(characterCode);

        public static SQLExpression NChar(this int characterCode)
            => new NCharFunction(characterCode);

        public static SQLExpression NChar(this long characterCode)
            => new NCharFunction(characterCode);

        public static SQLExpression Space(this int spaces)
            => new SpaceFunction(spaces);

        public static SQLExpression Space(this long spaces)
            => new SpaceFunction(spaces);
    }
}
