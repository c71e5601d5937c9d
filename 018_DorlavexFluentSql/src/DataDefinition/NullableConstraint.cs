/*
 * Renders a column's nullability. The parameterless constructor gives NULL, and the bool
 * constructor gives NOT NULL only when passed false. It has no child elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.DataDefinition
{
	/// <summary>
	/// Nullable column constraint.
	/// </summary>
	public class NullableConstraint : Constraint
	{
		private readonly bool _nullable;

		internal NullableConstraint()
		{
			_nullable = true;
		}

		internal NullableConstraint(bool nullable)
		{
			_nullable = nullable;
		}

		public override string SQL => _nullable == false ? "NOT NULL" : "NULL";

		public override IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
	}
}
