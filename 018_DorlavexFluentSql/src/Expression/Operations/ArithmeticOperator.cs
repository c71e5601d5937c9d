/*
 * Supplies the five arithmetic operator tokens as leaf elements of the expression tree. Each
 * static property builds a new instance on every read. Code that tells operators apart, such as
 * ArithmeticExpression.UseParentheses, must therefore test the subclass type instead of comparing
 * references.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Expression.Operations {
    abstract class ArithmeticOperator : ISQLElement {
        internal static ArithmeticOperator Addition => new AdditionOperator();

        internal static ArithmeticOperator Subtraction => new SubtractionOperator();

        internal static ArithmeticOperator Multiplication => new MultiplicationOperator();

        internal static ArithmeticOperator Division => new DivisionOperator();

        internal static ArithmeticOperator Modulus => new ModulusOperator();

        public abstract string SQL { get; }

        /// <summary>
        /// Operators are leaves, so they report no children and tree walks stop here.
        /// </summary>
        public virtual IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
    }

    class AdditionOperator : ArithmeticOperator {
        public override string SQL => "+";
    }

    class SubtractionOperator : ArithmeticOperator {
        public override string SQL => "-";
    }

    class MultiplicationOperator : ArithmeticOperator {
        public override string SQL => "*";
    }

    class DivisionOperator : ArithmeticOperator {
        public override string SQL => "/";
    }

    class ModulusOperator : ArithmeticOperator {
        public override string SQL => "%";
    }
}
