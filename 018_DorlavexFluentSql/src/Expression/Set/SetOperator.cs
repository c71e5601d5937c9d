/*
 * Supplies the four set operator tokens used by SetExpression, which writes UNION, UNION ALL,
 * EXCEPT or INTERSECT on its own line between the two queries. Each property read returns a new
 * instance, and the tokens have no children.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Expression.Set {
    abstract class SetOperator : ISQLElement {
        internal static SetOperator Union => new UnionOperator();

        internal static SetOperator UnionAll => new UnionAllOperator();

        internal static SetOperator Except => new ExceptOperator();

        internal static SetOperator Intersect => new IntersectOperator();

        public abstract string SQL { get; }

        public virtual IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
    }

    class UnionOperator : SetOperator {
        public override string SQL => "UNION";
    }

    class UnionAllOperator : SetOperator {
        public override string SQL => "UNION ALL";
    }

    class ExceptOperator : SetOperator {
        public override string SQL => "EXCEPT";
    }

    class IntersectOperator : SetOperator {
        public override string SQL => "INTERSECT";
    }
}
