using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FS.Calculation.Expressions
{
    /// <summary>
    /// A reference to another row or to a reserved keyword, e.g. "[a]" or "[DaysInPeriod]".
    /// </summary>
    public class KeywordStatement : ExpressionStatement
    {
        public KeywordStatement(IList<ExpressionToken> tokens) : base(tokens)
        {
        }

        /// <summary>
        /// "[" then names and numbers only, then "]".
        /// </summary>
        public static bool ExpressionTokensAreAKeyword(IList<ExpressionToken> tokens)
        {
            var inner = InnerTokens(tokens);

            return inner.Any()
                && inner.All(token => token.Type == TokenType.Name || token.Type == TokenType.Numeric);
        }
    }
}
