/*
 * Renders an ORDER BY list from one or more sort items joined with ", ". An empty list or any null
 * entry throws ArgumentException at construction, so SQL can call e.SQL on every item without a
 * null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Query
{
	public class OrderByClause : ISQLElement
	{
		private readonly List<OrderByExpression> _expressions;

		internal OrderByClause(params OrderByExpression[] expressions)
		{
			if (!expressions.Any())
			{
				throw new ArgumentException("An Order By clause cannot have zero expressions.");
			}
			if (expressions.Any(e => e == null))
			{
				throw new ArgumentException("An Order By clause cannot contain constant expressions.");
			}

			_expressions = expressions.ToList();
		}

		public string SQL => "ORDER BY " + string.Join(", ", _expressions.Select(e => e.SQL));

		public IEnumerable<ISQLElement> Children
		{
			get
			{
				foreach (var expr in _expressions)
				{
					yield return expr;
				}
			}
		}
	}
}
