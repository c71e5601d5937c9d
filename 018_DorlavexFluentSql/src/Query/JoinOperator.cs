/*
 * Gives each of the four join kinds its keyword text. The base class is internal, and its static
 * properties hand out a new subclass instance on every read. Operators report no children, so a
 * walk over the element tree stops at them.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Query
{
	abstract class JoinOperator : ISQLElement
	{
		public static JoinOperator Inner => new InnerJoinOperator();
		public static JoinOperator Left => new LeftJoinOperator();
		public static JoinOperator Right => new RightJoinOperator();
		public static JoinOperator Full => new FullJoinOperator();

		public abstract string SQL { get; }

		public virtual IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
	}

	class InnerJoinOperator : JoinOperator
	{
		public override string SQL => "INNER JOIN";
	}

	class LeftJoinOperator : JoinOperator
	{
		public override string SQL => "LEFT JOIN";
	}

	class RightJoinOperator : JoinOperator
	{
		public override string SQL => "RIGHT JOIN";
	}

	class FullJoinOperator : JoinOperator
	{
		public override string SQL => "FULL JOIN";
	}
}
