using System.Collections.Generic;
using Dorlavex.Query.QueryProcessing.Expressions.Builders;

namespace Dorlavex.Query.QueryProcessing.Expressions.Parsers
{
	/// <summary>
	/// Parses a token queue into an expression tree; the grammar's actions call the shift and reduce steps.
	/// </summary>
	public interface IParser
	{
		void Parse(Queue<Token> input);

		Expression Result { get; }

		void Shift();

		void ReduceCalculation();

		void ReduceClosingParenthesis();

		void ReduceParenthesis();
	}
}
