/*
 * Supplies the plain and compound assignment tokens that AssignmentExpression places between its
 * operands. As with the other operator families, each static property returns a new instance per
 * read. Instances carry no identity, so any check on which operator is used must test the subclass
 * type.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Expression.Operations {
    /// <summary>
    /// Nine concrete tokens derive from this base: plain =, the compound forms of the five
    /// arithmetic operators, and the compound forms of the three bitwise operators &amp;, | and ^.
    /// </summary>
    abstract class AssignmentOperator : ISQLElement {
        internal static AssignmentOperator Assign => new AssignOperator();

        internal static AssignmentOperator AddAndAssign => new AddAndAssignOperator();

        internal static AssignmentOperator SubtractAndAssign => new SubtractAndAssignOperator();

        internal static AssignmentOperator MultiplyAndAssign => new MultiplyAndAssignOperator();

        internal static AssignmentOperator DivideAndAssign => new DivideAndAssignOperator();

        internal static AssignmentOperator ModuloAndAssign => new ModuloAndAssignOperator();

        internal static AssignmentOperator BitwiseAndAndAssign => new BitwiseAndAndAssignOperator();

        internal static AssignmentOperator BitwiseOrAndAssign => new BitwiseOrAndAssignOperator();

        internal static AssignmentOperator BitwiseXorAndAssign => new BitwiseXorAndAssignOperator();

        /// <summary>
        /// The exact token text, with no surrounding spaces; AssignmentExpression adds the spaces
        /// on both sides.
        /// </summary>
        public abstract string SQL { get; }

        /// <summary>
        /// A token has no sub-elements, so tree walks stop here.
        /// </summary>
        public virtual IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
    }

    class AssignOperator : AssignmentOperator {
        public override string SQL => "=";
    }

    class AddAndAssignOperator : AssignmentOperator {
        public override string SQL => "+=";
    }

    class SubtractAndAssignOperator : AssignmentOperator {
        public override string SQL => "-=";
    }

    class MultiplyAndAssignOperator : AssignmentOperator {
        public override string SQL => "*=";
    }

    class DivideAndAssignOperator : AssignmentOperator {
        public override string SQL => "/=";
    }

    class ModuloAndAssignOperator : AssignmentOperator {
        public override string SQL => "%=";
    }

    class BitwiseAndAndAssignOperator : AssignmentOperator {
        public override string SQL => "&=";
    }

    class BitwiseOrAndAssignOperator : AssignmentOperator {
        public override string SQL => "|=";
    }

    class BitwiseXorAndAssignOperator : AssignmentOperator {
        public override string SQL => "^=";
    }
}
