/*
 * Renders an OVER clause for a window function from an optional partition list and an optional
 * ORDER BY clause. Each part appears only when supplied. An empty partition list with no order
 * gives "OVER()", and partitions a and b alone give "OVER(PARTITION BY a, b)".
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FluentSql.Expression;
using CSharpFunctionalExtensions;

namespace Dorlavex.FluentSql.Query
{
	class OverClause : ISQLElement
	{
		private readonly List<SQLExpression> _partitionExpresisons;
		private readonly Maybe<OrderByClause> _orderByClause;

		/// <summary>
		/// The list reference is stored as given, not copied, so later changes to the caller's list
		/// show up in the rendered SQL.
		/// </summary>
		internal OverClause(List<SQLExpression> partitionExpresisons, Maybe<OrderByClause> orderByClause)
		{
			_partitionExpresisons = partitionExpresisons;
			_orderByClause = orderByClause;
		}

		public string SQL
		{
			get
			{
                // The cast gives both branches of the conditional the same Maybe<string> type; an
                // empty list yields None, so no bare "PARTITION BY" is emitted.
                Maybe<string> partitionSQL = _partitionExpresisons.Any()
                    ? (Maybe<string>)("PARTITION BY " + string.Join(", ", _partitionExpresisons.Select(p => p.SQL)))
                    : Maybe<string>.None;

				var operativeClauses = new List<Maybe<string>>()
				{
					partitionSQL,
					_orderByClause.Map(expr => expr.SQL),
				};

                // The two parts are joined with " ", for example "OVER(PARTITION BY a ORDER BY
                // b)".
                var SQL = $"OVER({string.Join(" ", operativeClauses.Choose())})";

				return SQL;
			}
		}

		public IEnumerable<ISQLElement> Children
		{
			get
			{
				foreach (var expr in _partitionExpresisons)
				{
					yield return expr;
				}
			}
		}
	}
}
