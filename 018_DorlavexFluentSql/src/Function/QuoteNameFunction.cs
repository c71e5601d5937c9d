/*
 * Renders QUOTENAME for a name given as a C# string, which is converted to a literal and handed to
 * the StringFunction base. An optional quote string adds a second argument and a second child only
 * when it is not null.
 */
namespace Dorlavex.FluentSql.Function
{
    using System.Collections.Generic;
    using Dorlavex.FluentSql.Expression;
    using Dorlavex.FluentSql.Expression.Literal;

    public class QuoteNameFunction : StringFunction
    {
        private readonly SQLExpression _quoteString;

        internal QuoteNameFunction(string name, string quoteString = null)
            : base(name.Literal())
        {
            // Null stays null so the SQL getter and Children can both omit the second argument.
            _quoteString = quoteString != null ? quoteString.Literal() : null;
        }

        /// <summary>
        /// Renders QUOTENAME(N'name') or QUOTENAME(N'name', N'q').
        /// </summary>
        public override string SQL => $"QUOTENAME({_stringExpression.SQL}" + (_quoteString == null ? string.Empty : ", " + _quoteString.SQL) + ")";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _stringExpression;

                if(_quoteString != null)
                {
                    yield return _quoteString;
                }
            }
        }
    }
}
