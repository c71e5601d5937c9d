/*
 * Pairs one SQL expression with an optional sort direction and renders them separated by a space.
 * Implicit conversions let a plain string, any SQL expression or an identifier stand where a sort
 * item is expected, always without a direction. OrderedIdentifier restricts the expression to an
 * identifier.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FluentSql.Expression;
using CSharpFunctionalExtensions;

namespace Dorlavex.FluentSql.Query
{
	public class OrderByExpression : ISQLElement
	{
		private readonly SQLExpression _expression;
		private readonly Maybe<SortOrder> _sortOrder;

		internal OrderByExpression(SQLExpression expression, Maybe<SortOrder> sortOrder)
		{
			_expression = expression;
			_sortOrder = sortOrder;
		}

		public static implicit operator OrderByExpression(string expression)
		{
			// The string goes through the Identifier conversion, so it is taken as a name rather
			// than as an expression of its own.
			return new OrderByExpression((Identifier)expression, Maybe<SortOrder>.None);
		}

		public static implicit operator OrderByExpression(SQLExpression expression)
		{
			return new OrderByExpression(expression, Maybe<SortOrder>.None);
		}

		public string SQL
		{
			get
			{
				var parts = new List<Maybe<string>>()
				{
					_expression.SQL,
					_sortOrder.Map(so => so.SQL),
				};

                // Without a sort order only the expression remains, for example "a". With one, the
                // order's SQL follows after a single space.
                var SQL = string.Join(" ", parts.Choose());

				return SQL;
			}
		}

		public IEnumerable<ISQLElement> Children
		{
			get
			{
                // Only the expression is yielded; the sort order is not reported as a child.
                yield return _expression;
			}
		}
	}

	public class OrderedIdentifier : OrderByExpression
	{
		internal OrderedIdentifier(Identifier identifier, Maybe<SortOrder> sortOrder) : base(identifier, sortOrder)
		{
		}

		public static implicit operator OrderedIdentifier(string identifier)
		{
			// Relies on the implicit string-to-Identifier conversion to reach the constructor.
			return new OrderedIdentifier(identifier, Maybe<SortOrder>.None);
		}

		public static implicit operator OrderedIdentifier(Identifier identifier)
		{
			return new OrderedIdentifier(identifier, Maybe<SortOrder>.None);
		}
	}
}
