using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Dorlavex.Query.QueryProcessing.Expressions.Builders;

namespace Dorlavex.Query.QueryProcessing.Expressions.Lexers
{
	/// <summary>
	/// Turns a formula string into tokens, one token per step, and passes each token to the
	/// collector.
	/// </summary>
	public class Lexer : ILexer
	{
		public Queue<Token> Result => TokenCollector.Result;

		private ITokenCollector TokenCollector { get; }

		private int Position { get; set; }

		private static readonly Regex s_whiteSpaceMatcher = new Regex(@"^\s");

		private static readonly Regex s_variableMatcher = new Regex(@"^[a-zA-Z]+");

		/// <summary>
		/// Braces are matched literally. Only letters and underscores are allowed inside, so "{a1}"
		/// does not lex as a placeholder.
		/// </summary>
		private static readonly Regex s_placeholderMatcher = new Regex(@"^{[a-zA-Z_]+}"); // support for {MyDatasetName} within metadata functions only (within functions user defined metadata names are swapped for a {placeholder})

		/// <summary>
		/// A fractional part needs digits on both sides of the dot, so ".5" and "5." fail at the
		/// dot.
		/// </summary>
		private static readonly Regex s_numberMatcher = new Regex(@"^\d+(?:\.\d+)?");

		public Lexer(ITokenCollector tokenCollector)
		{
			this.TokenCollector = tokenCollector;
		}

		public void Lex(string expression)
		{
			TokenCollector.Start();

			Position = 0;

			// Every step must consume at least one character. Otherwise an exception reports the
			// position that failed.
			while (Position < expression.Length)
			{
				if (!LexToken(expression))
				{
					throw new InvalidOperationException(string.Format("Invalid token at position: {0}", Position));
				}
			}

			// End is signalled only after the whole string is consumed. An empty string still
			// yields Start then End.
			TokenCollector.End();
		}

		private bool LexToken(string expression)
		{
			// Order matters: whitespace, then operators, then terms. "-" always becomes an
			// operator token here and never part of a number.
			return FindWhiteSpace(expression) || FindSingleCharacterToken(expression) || FindTerm(expression);
		}

		private bool FindWhiteSpace(string expression)
		{
			// Only one character is tested, so each whitespace character costs one step.
			var result = s_whiteSpaceMatcher.Match(expression.Substring(Position, 1));

			if (!result.Success)
			{
				return false;
			}

			Position += result.Length;

			return true;
		}

		private bool FindSingleCharacterToken(string expression)
		{
			switch (expression.Substring(Position, 1))
			{
				case "+":
					TokenCollector.Plus();
					break;
				case "-":
					TokenCollector.Minus();
					break;
				case "/":
					TokenCollector.Slash();
					break;
				case "*":
					TokenCollector.Asterisk();
					break;
				case "(":
					TokenCollector.OpenParen();
					break;
				case ")":
					TokenCollector.ClosedParen();
					break;
				case "^":
					TokenCollector.Circumflex();
					break;
				case "%":
					TokenCollector.Percentage();
					break;
				default:
					return false;
			}

			Position += 1;

			return true;
		}

		private bool FindTerm(string expression)
		{
			// Letters are tried before placeholders and numbers. "ab12" lexes as term "ab"
			// followed by term "12".
			return FindVariable(expression) || FindPlaceholder(expression) || FindNumber(expression);
		}

		private bool FindVariable(string expression)
		{
			return FindMatch(expression, s_variableMatcher);
		}

		/*
		* Placeholder ({}) support for metadata metrics or dimensions
		* Placeholders are used to swap metadata metric/dimension names for variable arguments required by the columns functions
		*
		* E.g. Given the following metric definition:
		*
		* STDEV([Measure VARIANCE[Product])
		*
		* The metadata forms the base for the SQL generation and the following will be produced for mySQL:
		*
		* STDDEV([Database].[Product].[ProductName]) FROM ...
		*
		* Because there are variable but known forms of the above e.g.
		*
		* STDEV([Dataset].[Product].[ProductName]) < where the metric actually lives in the Product Dataset
		* STDEV([Dataset].[Product].[VendorName]) < where the metric actually lives in the Vendor Dataset
		*
		* Replacing the metric/dimension names with a {placeholder} allows for generic column function column names to be swapped out at runtime e.g.
		*
		* STDEV({PRODUCTNAME})
		* STDEV({VENDORNAME})
		*
		* The column functions can all be written generically with the following format:
		*
		* STDEV([Database].[Product].[{PRODUCTNAME}]) FROM Product ...
		*/
		private bool FindPlaceholder(string expression)
		{
			return FindMatch(expression, s_placeholderMatcher);
		}

		private bool FindNumber(string expression)
		{
			return FindMatch(expression, s_numberMatcher);
		}

		private bool FindMatch(string expression, Regex matcher)
		{
			// Matches against the rest of the string. The patterns are anchored with "^", so the
			// match must begin at Position.
			var result = matcher.Match(expression.Substring(Position));

			if (!result.Success)
			{
				return false;
			}

			TokenCollector.Term(result.Value);

			Position += result.Length;

			return true;
		}
	}
}
