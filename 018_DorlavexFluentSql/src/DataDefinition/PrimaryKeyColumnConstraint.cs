/*
 * Renders the fixed text PRIMARY KEY as a column constraint with no children; its constructor is
 * internal, so instances can only be created within the library.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.DataDefinition
{
	/// <summary>
	/// Create primary key clause.
	/// </summary>
	public class PrimaryKeyColumnConstraint : Constraint
	{
		internal PrimaryKeyColumnConstraint() { }

		public override string SQL => "PRIMARY KEY";

		public override IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
	}
}
