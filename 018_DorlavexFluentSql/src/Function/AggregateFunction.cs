/*
 * Renders SQL aggregate calls from one wrapped expression. Each concrete class supplies only the
 * function keyword. The base class builds the text as keyword, "(", an optional "DISTINCT ", the
 * inner SQL and ")". It also exposes the inner expression as the node's only child. The
 * non-distinct AVG, COUNT, COUNT_BIG, MAX, MIN, STDEV, STDEVP, SUM and VAR classes derive from
 * WindowableAggregateFunction and so gain Over. The DISTINCT variants, APPROX_COUNT_DISTINCT,
 * CHECKSUM_AGG and GROUPING derive straight from AggregateFunction and have no Over.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.Function
{
    public abstract class AggregateFunction : ScalarFunction
    {
        /// <summary>
        /// Several classes return the same keyword and differ only in the distinct flag;
        /// CountFunction and CountDistinctFunction both return "COUNT".
        /// </summary>
        protected abstract string FunctionName { get; }
        protected readonly SQLExpression _expression;
        protected readonly bool _distinct;

        internal AggregateFunction(SQLExpression expression, bool distinct)
        {
            _expression = expression;
            _distinct = distinct;
        }

        /// <summary>
        /// The trailing space keeps DISTINCT apart from the expression, and the empty string adds
        /// nothing when the flag is false.
        /// </summary>
        private string DistinctModifier => _distinct ? "DISTINCT " : "";

        /// <summary>
        /// With distinct set, keyword "COUNT" and an expression whose SQL is "x", this yields
        /// "COUNT(DISTINCT x)"; without distinct it yields "COUNT(x)".
        /// </summary>
        public override string SQL => FunctionName + "(" + DistinctModifier + _expression.SQL + ")";
        /// <summary>
        /// The wrapped expression is the only child, so a walk over the tree reaches the argument
        /// but nothing for the keyword or the DISTINCT modifier.
        /// </summary>
        public override IEnumerable<ISQLElement> Children
        {
            get { yield return _expression; }
        }
    }

    public abstract class WindowableAggregateFunction : AggregateFunction
    {
        /// <summary>
        /// The distinct flag is fixed to false, so every windowable aggregate renders without
        /// DISTINCT.
        /// </summary>
        internal WindowableAggregateFunction(SQLExpression expression) : base(expression, false)
        {

        }
        /// <summary>
        /// Wraps this aggregate in an AggregateWindowMethod and passes it to WindowFunction with
        /// the given partition expressions and an empty ordering sequence. Calling it with no
        /// arguments passes an empty partition array.
        /// </summary>
        public WindowFunctionPartitioned Over(params SQLExpression[] partitionExpressions)
        {
            return new WindowFunctionPartitioned(new WindowFunction(new AggregateWindowMethod(this), partitionExpressions, Enumerable.Empty<OrderByExpression>()));
        }
    }

    public class ApproxCountDistinctFunction : AggregateFunction
    {
        internal ApproxCountDistinctFunction(SQLExpression expression) : base(expression, false)
        {

        }

        protected override string FunctionName => "APPROX_COUNT_DISTINCT";
    }

    public class AvgFunction : WindowableAggregateFunction
    {
        internal AvgFunction(SQLExpression expression) : base(expression)
        {

        }

        protected override string FunctionName => "AVG";
    }

    public class AvgDistinctFunction : AggregateFunction
    {
        internal AvgDistinctFunction(SQLExpression expression) : base(expression, true)
        {

        }

        protected override string FunctionName => "AVG";
    }

    public class ChecksumAggFunction : AggregateFunction
    {
        /// <summary>
        /// Unlike the other classes here, the caller chooses the distinct flag for CHECKSUM_AGG.
        /// </summary>
        internal ChecksumAggFunction(SQLExpression expression, bool distinct) : base(expression, distinct)
        {

        }

        protected override string FunctionName => "CHECKSUM_AGG";
    }

    public class CountFunction : WindowableAggregateFunction
    {
        internal CountFunction(SQLExpression expression) : base(expression)
        {

        }

        protected override string FunctionName => "COUNT";
    }

    public class CountDistinctFunction : AggregateFunction
    {
        internal CountDistinctFunction(SQLExpression expression) : base(expression, true)
        {

        }

        protected override string FunctionName => "COUNT";
    }

    public class CountBigFunction : WindowableAggregateFunction
    {
        internal CountBigFunction(SQLExpression expression) : base(expression)
        {

        }

        protected override string FunctionName => "COUNT_BIG";
    }

    public class CountBigDistinctFunction : AggregateFunction
    {
        internal CountBigDistinctFunction(SQLExpression expression) : base(expression, true)
        {

        }

        protected override string FunctionName => "COUNT_BIG";
    }

    public class GroupingFunction : AggregateFunction
    {
        internal GroupingFunction(SQLExpression expression) : base(expression, false)
        {

        }

        protected override string FunctionName => "GROUPING";
    }

    public class MaxFunction : WindowableAggregateFunction
    {
        internal MaxFunction(SQLExpression expression) : base(expression)
        {

        }

        protected override string FunctionName => "MAX";
    }

    public class MaxDistinctFunction : AggregateFunction
    {
        internal MaxDistinctFunction(SQLExpression expression) : base(expression, true)
        {

        }

        protected override string FunctionName => "MAX";
    }

    public class MinFunction : WindowableAggregateFunction
    {
        internal MinFunction(SQLExpression expression) : base(expression)
        {

        }

        protected override string FunctionName => "MIN";
    }

    public class MinDistinctFunction : AggregateFunction
    {
        internal MinDistinctFunction(SQLExpression expression) : base(expression, true)
        {

        }

        protected override string FunctionName => "MIN";
    }

    public class StDevFunction : WindowableAggregateFunction
    {
        internal StDevFunction(SQLExpression expression) : base(expression)
        {

        }

        protected override string FunctionName => "STDEV";
    }

    public class StDevDistinctFunction : AggregateFunction
    {
        internal StDevDistinctFunction(SQLExpression expression) : base(expression, true)
        {

        }

        protected override string FunctionName => "STDEV";
    }

    public class StDevPFunction : WindowableAggregateFunction
    {
        internal StDevPFunction(SQLExpression expression) : base(expression)
        {

        }

        protected override string FunctionName => "STDEVP";
    }

    public class StDevPDistinctFunction : AggregateFunction
    {
        internal StDevPDistinctFunction(SQLExpression expression) : base(expression, true)
        {

        }

        protected override string FunctionName => "STDEVP";
    }

    public class SumFunction : WindowableAggregateFunction
    {
        internal SumFunction(SQLExpression expression) : base(expression)
        {

        }

        protected override string FunctionName => "SUM";
    }

    public class SumDistinctFunction : AggregateFunction
    {
        internal SumDistinctFunction(SQLExpression expression) : base(expression, true)
        {

        }

        protected override string FunctionName => "SUM";
    }

    public class VarFunction : WindowableAggregateFunction
    {
        internal VarFunction(SQLExpression expression) : base(expression)
        {

        }

        protected override string FunctionName => "VAR";
    }
}
