/*
 * Renders a GROUP BY list with an optional HAVING condition. The public constructor builds the
 * grouping alone. WithHaving returns a new clause holding the same expressions plus the condition,
 * leaving the original clause unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FluentSql.Expression;
using CSharpFunctionalExtensions;
using System;

namespace Dorlavex.FluentSql.Query
{
	public class GroupByClause : ISQLElement
	{
		private readonly List<SQLExpression> _expressions;
		private readonly Maybe<SQLExpression> _searchCondition;

		internal GroupByClause(params SQLExpression[] expressions)
		{
			// With no expressions the text would be a bare "GROUP BY ", so an empty call throws
			// ArgumentException instead.
			if (!expressions.Any())
			{
				throw new ArgumentException("A Group By clause cannot have zero expressions.");
			}

			// Null entries become the SQL NULL literal rather than being rejected, so every stored
			// expression can render its own SQL.
			_expressions = expressions.Select(e => e ?? Expression.Literal.Null.Value).ToList();
			_searchCondition = Maybe<SQLExpression>.None;
		}

		/// <summary>
		/// Reached only through WithHaving; it skips the emptiness and null checks because the
		/// expressions come from a clause that already passed them.
		/// </summary>
		GroupByClause(IEnumerable<SQLExpression> expressions, SQLExpression searchCondition)
		{
			_expressions = expressions.ToList();
			_searchCondition = searchCondition;
		}

		internal GroupByClause WithHaving(SQLExpression searchCondition)
		{
			return new GroupByClause(_expressions, searchCondition);
		}

		public string SQL
		{
			get
			{
				var parts = new List<Maybe<string>>()
				{
					"GROUP BY " + string.Join(", ", _expressions.Select(e => e.SQL)),
					 _searchCondition.Map(sc => "HAVING " + sc.SQL)
				};

                // Choose drops the missing HAVING part. For expressions a and b with no condition
                // the result is "GROUP BY a, b"; with condition x, "HAVING x" follows on a new
                // CRLF-separated line.
                var SQL = string.Join("\r\n", parts.Choose());

				return SQL;
			}
		}

		/// <summary>
		/// The grouping expressions are listed, followed by the HAVING condition when present.
		/// </summary>
		public IEnumerable<ISQLElement> Children
		{
			get
			{
				foreach (var expr in _expressions)
				{
					yield return expr;
				}

				if (_searchCondition.HasValue)
				{
					yield return _searchCondition.Value;
				}
			}
		}
	}
}
