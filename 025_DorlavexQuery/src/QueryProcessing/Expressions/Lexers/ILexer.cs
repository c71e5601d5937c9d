using System.Collections.Generic;
using Dorlavex.Query.QueryProcessing.Expressions.Builders;

namespace Dorlavex.Query.QueryProcessing.Expressions.Lexers
{
	/// <summary>
	/// Turns a formula string into a queue of tokens.
	/// </summary>
	public interface ILexer
	{
		void Lex(string expression);

		Queue<Token> Result { get; }
	}
}
