/*
 * One parser rule: when the top stack types, read bottom to top, equal CurrentState and the
 * lookahead has this token type, the parser runs Action on itself.
 */
using System;

namespace Dorlavex.Query.QueryProcessing.Expressions.Parsers
{
	public class Transition
	{
		public string CurrentState { get; }

		public Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType Type { get; }

		public Action<Dorlavex.Query.QueryProcessing.Expressions.Parsers.IParser> Action { get; }

		public Transition(string currentState, Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType type, Action<Dorlavex.Query.QueryProcessing.Expressions.Parsers.IParser> action)
		{
			this.CurrentState = currentState;
			this.Type = type;
			this.Action = action;
		}
	}
}
