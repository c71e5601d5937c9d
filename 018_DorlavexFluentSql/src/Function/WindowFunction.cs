/*
 * Builds a window call through a fluent chain. WindowFunctionContext wraps a method with empty
 * lists, Over sets the partitions, and OrderBy sets the ordering, with each step creating a new
 * WindowFunction instead of changing one. The SQL is the method's SQL, a space, and an OverClause
 * built from the stored lists.
 */
using CSharpFunctionalExtensions;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.Function
{
    public class WindowFunction : SQLExpression
    {
        private readonly WindowMethod _windowMethod;
        private readonly List<SQLExpression> _partitionExpresisons;
        private readonly List<OrderByExpression> _orderByExpressions;

        internal WindowFunction(WindowMethod windowMethod, IEnumerable<SQLExpression> partitionExpresisons, IEnumerable<OrderByExpression> orderByExpressions)
        {
            _windowMethod = windowMethod;
            _partitionExpresisons = partitionExpresisons.ToList();
            _orderByExpressions = orderByExpressions.ToList();
        }

        /// <summary>
        /// This replaces the partitions and also clears any ordering, so partitions must be set
        /// before ordering.
        /// </summary>
        internal WindowFunction WithPartitionBy(IEnumerable<SQLExpression> partitionExpresisons)
        {
            return new WindowFunction(_windowMethod, partitionExpresisons, new List<OrderByExpression>());
        }

        /// <summary>
        /// Keeps the method and current partitions, swaps in the given ordering, and returns a new
        /// object rather than changing this one.
        /// </summary>
        internal WindowFunction WithOrderBy(IEnumerable<OrderByExpression> orderByExpressions)
        {
            return new WindowFunction(_windowMethod, _partitionExpresisons, orderByExpressions);
        }

        /// <summary>
        /// The clause is rebuilt on each read, and an empty ordering list becomes Maybe None so no
        /// OrderByClause is created.
        /// </summary>
        internal OverClause OverClause
        {
            get
            {
                return new OverClause(
                    _partitionExpresisons,
                    _orderByExpressions.Any() ? (Maybe<OrderByClause>)new OrderByClause(_orderByExpressions.ToArray()) : Maybe<OrderByClause>.None
                );
            }
        }

        public override string SQL => $"{_windowMethod.SQL} {OverClause.SQL}";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                // Children lists the method first, then every partition expression, then every
                // ordering expression.
                yield return _windowMethod;

                foreach (var child in _partitionExpresisons)
                {
                    yield return child;
                }

                foreach (var child in _orderByExpressions)
                {
                    yield return child;
                }
            }
        }
    }

    public class WindowFunctionContext
    {
        private readonly WindowFunction _context;

        internal WindowFunctionContext(WindowFunction context)
        {
            _context = context;
        }

        /// <summary>
        /// Starts a chain from the given method with no partitions and no ordering.
        /// </summary>
        internal static WindowFunctionContext GetNewContext(WindowMethod rankingMethod)
        {
            return new WindowFunctionContext(new WindowFunction(rankingMethod, new List<SQLExpression>(), new List<OrderByExpression>()));
        }

        /// <summary>
        /// Passing no arguments leaves the partition list empty, and the ordering is reset to empty
        /// either way.
        /// </summary>
        public WindowFunctionPartitioned Over(params SQLExpression[] partitionExpressions)
        {
            return new WindowFunctionPartitioned(_context.WithPartitionBy(partitionExpressions));
        }
    }

    /// <summary>
    /// Derives from SQLExpression so a partitioned call without ordering can be used directly; its
    /// SQL and single child both come from the wrapped WindowFunction.
    /// </summary>
    public class WindowFunctionPartitioned : SQLExpression
    {
        private readonly WindowFunction _context;

        internal WindowFunctionPartitioned(WindowFunction context)
        {
            _context = context;
        }

        public WindowFunction OrderBy(params OrderByExpression[] orderByExpressions)
        {
            return _context.WithOrderBy(orderByExpressions);
        }

        public override string SQL => _context.SQL;

        public override IEnumerable<ISQLElement> Children 
        { 
            get 
            {
                yield return _context;
            }
        }
    }
}
