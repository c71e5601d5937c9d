/*
 * Holds the parser's stack of expressions and performs the pushes and reductions the Parser asks
 * for. Shift turns a token into a stack item: terms are typed "T", while parentheses and operators
 * are typed by their own text. The Reduce methods fold the top items into a Calculation or strip
 * the parentheses around one. Reset must run first, since the stack does not exist until then.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Dorlavex.Query.QueryProcessing.Expressions.Parsers;

namespace Dorlavex.Query.QueryProcessing.Expressions.Builders
{
	public class StackBuilder : IBuilder, IEnumerable<Expression>
	{
		private Stack<Expression> _parserStack;

		public void Reset()
		{
			_parserStack = new Stack<Expression>();
		}

		public void Shift(Token token)
		{
			switch (token.Type)
			{
				case TokenType.Term:
					_parserStack.Push(new Term(token.Value));
					break;
				case TokenType.OpenParen:
					_parserStack.Push(new Expression("("));
					break;
				case TokenType.ClosedParen:
					_parserStack.Push(new Expression(")"));
					break;
				case TokenType.PlusMinus:
					_parserStack.Push(new Expression(token.Value));
					break;
				case TokenType.AsteriskSlashPercentage:
					_parserStack.Push(new Expression(token.Value));
					break;
				case TokenType.Circumflex:
					_parserStack.Push(new Expression(token.Value));
					break;
				// End pushes nothing; the caller has already dequeued it.
				case TokenType.End:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public void ReduceCalculation()
		{
			var right = _parserStack.Pop();
			var operator1 = _parserStack.Pop();
			var left = _parserStack.Pop();
			_parserStack.Push(new Calculation { Left = left, Operator = operator1.Type, Right = right });
		}

		public void ReduceParenthesis()
		{
			_parserStack.Pop();
			var calculation = _parserStack.Pop();
			_parserStack.Pop();
			_parserStack.Push(calculation);
		}

		/// <summary>
		/// The top item is the ")" marker. It is set aside, the three items beneath it are folded
		/// into a Calculation, and the marker is pushed back, leaving "(T)" for ReduceParenthesis.
		/// </summary>
		public void ReduceClosingParenthesis()
		{
			var calculation = _parserStack.Pop();

			ReduceCalculation();

			_parserStack.Push(calculation);
		}

		public int Count => _parserStack.Count;

		public Expression Result => _parserStack.Pop();

		public IEnumerator<Expression> GetEnumerator()
		{
			return _parserStack.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
