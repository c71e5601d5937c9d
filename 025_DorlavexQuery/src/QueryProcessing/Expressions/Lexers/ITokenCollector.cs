using System.Collections.Generic;
using Dorlavex.Query.QueryProcessing.Expressions.Builders;

namespace Dorlavex.Query.QueryProcessing.Expressions.Lexers
{
	/// <summary>
	/// Receives the lexer's callbacks, one per lexed character or term.
	/// </summary>
	public interface ITokenCollector
	{
		Queue<Token> Result { get; }

		void Start();

		void End();

		void Plus();

		void Minus();

		void Slash();

		void Asterisk();

		void OpenParen();

		void ClosedParen();

		void Circumflex();

		void Percentage();

		void Term(string term);
	}
}
