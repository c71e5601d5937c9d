/*
 * Holds one piece of expression text and the TokenType the tokeniser gave it; both are set once,
 * in the constructor.
 */
using Dorlavex.FS.Calculation.Expressions;

namespace Dorlavex.FS.Calculation
{
    public class ExpressionToken
    {
        #region Constructor
        public ExpressionToken(string content, TokenType type)
        {
            Content = content;
            Type = type;
        }
        #endregion

        #region Properties
        internal string Content { get; private set; }
        internal TokenType Type { get; private set; }
        #endregion
    }
}
