/*
 * Collects tokens into a queue in order. Type and value are stored first and persist between
 * calls; an Add method then enqueues a token built from them. Term tokens ignore the stored type,
 * and the negative form prefixes a minus. Reset must come before any Add.
 */
using System.Collections.Generic;
using Dorlavex.Query.QueryProcessing.Expressions.Tokenizers;

namespace Dorlavex.Query.QueryProcessing.Expressions.Builders
{
	public class TokenBuilder : IBuilder
	{
		public Queue<Token> Result { get; private set; }

		private TokenType _type;
		private string _value;

		public void Reset()
		{
			Result = new Queue<Token>();
		}

		public void SetValue(string value)
		{
			_value = value;
		}

		public void SetType(TokenType type)
		{
			_type = type;
		}

		public void AddOperatorToken()
		{
			Result.Enqueue(new Token { Type = _type, Value = _value });
		}

		public void AddTermToken()
		{
			Result.Enqueue(new Token { Type = TokenType.Term, Value = _value });
		}

		public void AddNegativeTermToken()
		{
			Result.Enqueue(new Token { Type = TokenType.Term, Value = "-" + _value });
		}
	}
}
