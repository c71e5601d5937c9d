/*
 * Parses a queue of tokens into an expression tree with a table-driven shift-reduce parser. The
 * stack lives in the builder. The state is the types of the top one to three stack items, read
 * bottom to top, such as "T+T". That state and the lookahead token's type are matched against the
 * grammar tables, longest state first. The matching rule either shifts the lookahead onto the
 * stack or asks the builder to reduce. Parsing stops when the input queue is empty, and Result
 * then pops the finished tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Query.QueryProcessing.Expressions.Builders;

namespace Dorlavex.Query.QueryProcessing.Expressions.Parsers
{
	public class Parser : IParser
	{
		/// <summary>
		/// Pops the top of the builder's stack, so a second read returns whatever lies beneath it.
		/// </summary>
		public Dorlavex.Query.QueryProcessing.Expressions.Builders.Expression Result => this.StackBuilder.Result;

		private Dorlavex.Query.QueryProcessing.Expressions.Parsers.IBuilder StackBuilder { get; }

		/// <summary>
		/// Consumed in place: each shift dequeues from the caller's own queue.
		/// </summary>
		private System.Collections.Generic.Queue<Token> Input { get; set; }

		/// <summary>
		/// Only peeked, not removed; kept so rule matching and the error message can read it.
		/// </summary>
		private Token Lookahead { get; set; }

		public Parser(IBuilder builder)
		{
			this.StackBuilder = builder;
		}

		/// <summary>
		/// Reductions never consume input, so the loop repeats on the same lookahead until a shift
		/// happens. The closing reductions are driven by an End lookahead, which the "T" End rule
		/// finally shifts away, emptying the queue.
		/// </summary>
		public void Parse(Queue<Token> input)
		{
			this.Input = input;

			// Clears any stack left from an earlier parse.
			this.StackBuilder.Reset();

			while (this.Input.Count > 0)
			{
				if (!this.ParseToken())
				{
					// No rule matched. The message shows the lookahead and the whole stack's types
					// bottom to top, built the same way as the state strings.
					throw new System.InvalidOperationException(string.Format("Invalid Lookahead: {0}:({1}) for Stack: {2}", Lookahead.Type, Lookahead.Value, StackBuilder.Select(e => e.Type).Aggregate("", (state, type) => type + state)));
				}
			}
		}

		private bool ParseToken()
		{
			Lookahead = Input.Peek();

			// Longest state first. With "(T)" on top, the three-item rule must win; otherwise the
			// two-item "T)" rule would make ReduceCalculation pop "(" as an operator. Length 0
			// matches any stack, so it is the fallback for starting a term or a parenthesis.
			return ParseTokenWithStateLength(3, Grammar_3) || ParseTokenWithStateLength(2, Grammar_2) || ParseTokenWithStateLength(1, Grammar_1) || ParseTokenWithStateLength(0, Grammar_0);
		}

		private bool ParseTokenWithStateLength(int length, IEnumerable<Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition> grammar)
		{
			// Skips a table whose states need more items than the stack holds.
			if (this.StackBuilder.Count < length)
			{
				return false;
			}

			// For a stack pushed as T, +, T, *, the state is "T*" for length 2 and "+T*" for
			// length 3.
			var state = GetStateByLength(length);

			// The first matching rule in array order wins.
			foreach (var transition in grammar)
			{
				if (transition.CurrentState != state)
				{
					continue;
				}

				if (this.Lookahead.Type != transition.Type)
				{
					continue;
				}

				// Exactly one shift or reduce happens per ParseToken call.
				transition.Action(this);

				return true;
			}

			return false;
		}

		private string GetStateByLength(int length)
		{
			// The stack enumerates from the top down, so prepending each type restores push order:
			// items pushed as T, *, T give "T*T".
			return StackBuilder.Take(length).Select(e => e.Type).Aggregate("", (state, type) => type + state);
		}

		public void Shift()
		{
			// Dequeues the lookahead; an End token is consumed without pushing anything.
			StackBuilder.Shift(Input.Dequeue());
		}

		public void ReduceCalculation()
		{
			this.StackBuilder.ReduceCalculation();
		}

		/// <summary>
		/// Used on "T)" to reduce the operation just inside the closing parenthesis, so a stack of
		/// ( T + T ) becomes ( T ).
		/// </summary>
		public void ReduceClosingParenthesis()
		{
			this.StackBuilder.ReduceClosingParenthesis();
		}

		/// <summary>
		/// Used on "(T)" to drop both parentheses and keep the inner item.
		/// </summary>
		public void ReduceParenthesis()
		{
			this.StackBuilder.ReduceParenthesis();
		}

		/// <summary>
		/// Length 0 matches any stack, so a term or an opening parenthesis may always be shifted.
		/// This starts every expression and every operand after an operator.
		/// </summary>
		private static readonly Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition[] Grammar_0 = new Transition[]
		{
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.Term, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.OpenParen, parser => parser.Shift()),
		};

		/// <summary>
		/// After a term, any operator is shifted. End is shifted to finish, but only if no two- or
		/// three-item rule reduced first. After "(", a term or another "(" is shifted.
		/// </summary>
		private static readonly Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition[] Grammar_1 = new Transition[]
		{
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.PlusMinus, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.AsteriskSlashPercentage, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.Circumflex, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.End, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("(", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.Term, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("(", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.OpenParen, parser => parser.Shift()),
		};

		/// <summary>
		/// These two-item rules fix precedence and associativity. With an operator and its right
		/// operand on top ("+T", "*T" and so on), the lookahead decides: an equal or weaker
		/// operator reduces first, so 8/4/2 becomes ((8/4)/2), while a stronger one is shifted. A ^
		/// after + - * / or % is shifted through the one-item "T" rule. A ")" is always shifted,
		/// and "T)" then reduces inside it. Trace of 2+3*4 End: shifts build T+T, "+T" with *
		/// shifts, and T+T*T reduces on End to T+T, then to T. "T" End then shifts, giving
		/// (2+(3*4)).
		/// </summary>
		private static readonly Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition[] Grammar_2 = new Transition[]
		{
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("T-", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.Term, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("T+", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.Term, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("T-", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.Term, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("T+", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.Term, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("T*", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.Term, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("T/", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.Term, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("T%", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.Term, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("+T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.End, parser => parser.ReduceCalculation()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("+T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.PlusMinus, parser => parser.ReduceCalculation()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("+T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.AsteriskSlashPercentage, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("+T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.ClosedParen, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("-T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.End, parser => parser.ReduceCalculation()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("-T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.PlusMinus, parser => parser.ReduceCalculation()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("-T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.AsteriskSlashPercentage, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("-T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.ClosedParen, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("*T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.End, parser => parser.ReduceCalculation()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("*T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.PlusMinus, parser => parser.ReduceCalculation()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("*T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.AsteriskSlashPercentage, parser => parser.ReduceCalculation()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("*T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.ClosedParen, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("/T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.End, parser => parser.ReduceCalculation()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("/T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.PlusMinus, parser => parser.ReduceCalculation()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("/T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.AsteriskSlashPercentage, parser => parser.ReduceCalculation()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("/T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.ClosedParen, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("%T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.End, parser => parser.ReduceCalculation()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("%T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.PlusMinus, parser => parser.ReduceCalculation()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("%T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.AsteriskSlashPercentage, parser => parser.ReduceCalculation()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("%T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.ClosedParen, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("^T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.End, parser => parser.ReduceCalculation()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("^T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.PlusMinus, parser => parser.ReduceCalculation()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("^T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.AsteriskSlashPercentage, parser => parser.ReduceCalculation()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("^T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.Circumflex, parser => parser.ReduceCalculation()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("^T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.ClosedParen, parser => parser.Shift()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("T)", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.PlusMinus, parser => parser.ReduceClosingParenthesis()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("T)", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.AsteriskSlashPercentage, parser => parser.ReduceClosingParenthesis()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("T)", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.Circumflex, parser => parser.ReduceClosingParenthesis()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("T)", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.ClosedParen, parser => parser.ReduceClosingParenthesis()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("T)", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.End, parser => parser.ReduceClosingParenthesis()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("(T", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.ClosedParen, parser => parser.Shift()),
		};

		/// <summary>
		/// Only removes parentheses: a wrapped "(T)" becomes T on any following lookahead, so
		/// (2+3)*4 End ends as ((2+3)*4).
		/// </summary>
		private static readonly Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition[] Grammar_3 = new Transition[]
		{
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("(T)", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.End, parser => parser.ReduceParenthesis()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("(T)", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.PlusMinus, parser => parser.ReduceParenthesis()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("(T)", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.AsteriskSlashPercentage, parser => parser.ReduceParenthesis()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("(T)", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.Circumflex, parser => parser.ReduceParenthesis()),
			new Dorlavex.Query.QueryProcessing.Expressions.Parsers.Transition("(T)", Dorlavex.Query.QueryProcessing.Expressions.Builders.TokenType.ClosedParen, parser => parser.ReduceParenthesis()),
		};
	}
}
