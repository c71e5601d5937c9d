using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FS.Calculation.Expressions
{
    /// <summary>
    /// A bracketed part of an expression, "[...]". Content is the text between the brackets, which is also the
    /// parameter name NCalc gives it.
    /// </summary>
    public abstract class ExpressionStatement
    {
        protected ExpressionStatement(IList<ExpressionToken> tokens)
        {
            Tokens = tokens.ToList();
            Content = string.Concat(InnerTokens(Tokens).Select(token => token.Content));
        }

        public string Content { get; }

        internal IList<ExpressionToken> Tokens { get; }

        /// <summary>
        /// The tokens between the opening "[" and the closing "]".
        /// </summary>
        internal static IList<ExpressionToken> InnerTokens(IList<ExpressionToken> tokens)
        {
            if (tokens == null || tokens.Count < 2
                || tokens[0].Type != TokenType.StartingKeyword || tokens[0].Content != "["
                || tokens[tokens.Count - 1].Type != TokenType.EndingKeyword || tokens[tokens.Count - 1].Content != "]")
            {
                return new List<ExpressionToken>();
            }

            return tokens.Skip(1).Take(tokens.Count - 2).ToList();
        }
    }
}
