using System.Collections.Generic;
using Dorlavex.Query.QueryProcessing.Expressions.Builders;

namespace Dorlavex.Query.QueryProcessing.Expressions.Parsers
{
	/// <summary>
	/// The parse stack the parser shifts tokens onto and reduces; enumerates top first.
	/// </summary>
	public interface IBuilder : IEnumerable<Expression>
	{
		void Reset();

		void Shift(Token token);

		void ReduceCalculation();

		void ReduceParenthesis();

		void ReduceClosingParenthesis();

		int Count { get; }

		Expression Result { get; }
	}
}
