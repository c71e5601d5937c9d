/*
 * Supplies the comparison tokens placed between the operands of a BinaryExpression: = and !=, the
 * four ordering operators, and LIKE and NOT LIKE. Every static property builds a new instance on
 * each read, so these tokens must be told apart by type.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Expression.Operations {
    abstract class ComparisonOperator : ISQLElement {
        internal static ComparisonOperator Equal => new EqualOperator();

        internal static ComparisonOperator NotEqual => new NotEqualOperator();

        internal static ComparisonOperator GreaterThan => new GreaterThanOperator();

        internal static ComparisonOperator GreaterThanOrEqual => new GreaterThanOrEqualOperator();

        internal static ComparisonOperator LessThan => new LessThanOperator();

        internal static ComparisonOperator LessThanOrEqual => new LessThanOrEqualOperator();

        /// <summary>
        /// LIKE and NOT LIKE are separate tokens. Choosing NotLike is independent of the polarity
        /// that a BinaryExpression gets from Not, which instead wraps the whole comparison as NOT
        /// (a LIKE b).
        /// </summary>
        internal static ComparisonOperator Like => new LikeOperator();

        internal static ComparisonOperator NotLike => new NotLikeOperator();

        public abstract string SQL { get;}

        /// <summary>
        /// Tokens are leaves with no child elements.
        /// </summary>
        public virtual IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
    }

    class EqualOperator : ComparisonOperator {
        public override string SQL => "=";
    }

    class NotEqualOperator : ComparisonOperator {
        public override string SQL => "!=";
    }

    class GreaterThanOperator : ComparisonOperator {
        public override string SQL => ">";
    }

    class GreaterThanOrEqualOperator : ComparisonOperator {
        public override string SQL => ">=";
    }

    class LessThanOperator : ComparisonOperator {
        public override string SQL => "<";
    }

    class LessThanOrEqualOperator : ComparisonOperator {
        public override string SQL => "<=";
    }

    class LikeOperator : ComparisonOperator {
        public override string SQL => "LIKE";
    }

    class NotLikeOperator : ComparisonOperator {
        public override string SQL => "NOT LIKE";
    }
}
