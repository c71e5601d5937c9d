/*
 * Supplies the AND and OR tokens for LogicalExpression. Each read of And or Or builds a new
 * instance, which is why LogicalExpression tells them apart by type.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Expression.Operations {
    abstract class LogicalOperator : ISQLElement {
        internal static LogicalOperator And => new AndOperator();

        internal static LogicalOperator Or => new OrOperator();

        public abstract string SQL { get; }

        public virtual IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
    }

    class AndOperator : LogicalOperator {
        public override string SQL => "AND";
    }

    class OrOperator : LogicalOperator {
        public override string SQL => "OR";
    }
}
