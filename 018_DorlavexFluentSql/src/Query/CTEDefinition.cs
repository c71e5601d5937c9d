/*
 * Holds the table name and column list of one common table expression until its query body
 * arrives. As then hands the finished expression to the collection it was started from. That
 * collection is captured at construction, so a chain that begins with a collection keeps adding to
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.DataDefinition;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Functional;

namespace Dorlavex.FluentSql.Query
{
	public class CTEDefinition
	{
		readonly CTECollection _context;
		protected readonly Table _table;
		protected readonly List<Identifier> _columnNames;

		internal CTEDefinition(Table table, IEnumerable<Identifier> columnNames) : this(new CTECollection(), table, columnNames)
		{
		}

		internal CTEDefinition(CTECollection context, Table table, IEnumerable<Identifier> columnNames)
		{
			// A null collection is replaced by an empty one, so As always has a collection to call
			// With on.
			_context = context ?? new CTECollection();
			_table = table;
			// The column names are copied into a list here, so a lazy sequence is enumerated only
			// once, at construction.
			_columnNames = columnNames.ToList();
		}

		public IResult<CTECollection, Error> As<T>(IResult<T, Error> queryExpression) where T : QueryExpression
		{
			// The cast turns the generic T into the QueryExpression the expression needs; through
			// Map, a failed query result skips building it.
			return queryExpression.Map(qe => _context.With(new CommonTableExpression(_table, _columnNames, (QueryExpression)qe)));
		}
	}
}
