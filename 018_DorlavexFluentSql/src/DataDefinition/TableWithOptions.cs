/*
 * Internally built Table subtype that forwards its identifier, column-definition results, hints
 * and options unchanged to the Table base constructor.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Query;
using System.Collections.Generic;

namespace Dorlavex.FluentSql.DataDefinition
{
	public class TableWithOptions : Table
	{
		internal TableWithOptions(
			TableIdentifier tableIdentifier,
			IEnumerable<IResult<ColumnDefinition, Error>> columnDefinitions,
			IEnumerable<TableHint> hints,
			IEnumerable<TableOption> options)
			: base(tableIdentifier, columnDefinitions, hints, options)
		{
		}
	}
}
