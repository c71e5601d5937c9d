using System.Collections.Generic;
using Dorlavex.Query.QueryProcessing.Expressions.Builders;

namespace Dorlavex.Query.QueryProcessing.Expressions.Tokenizers
{
    /// <summary>
    /// Stages a token's type and value, then adds it to the result queue.
    /// </summary>
    public interface IBuilder
    {
        Queue<Token> Result { get; }

        void Reset();

        void SetValue(string value);

        void SetType(TokenType type);

        void AddOperatorToken();

        void AddTermToken();

        void AddNegativeTermToken();
    }
}
