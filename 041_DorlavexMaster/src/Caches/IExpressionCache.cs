using System;
using System.Linq.Expressions;

namespace Dorlavex.Master.Caches
{
    /// <summary>
    /// Provides a cache of expression compilations. Using the cache means
    /// speeding up expression evaluations by using the compiled expression.
    /// </summary>
    public interface IExpressionCache
    {
        /// <summary>
        /// Gets a cached value which represents the compiled expression.
        /// </summary>
        /// <param name="expression">The expression to be compiled.</param>
        /// <param name="valueFactory">The value factory will be passed the result of evaluating the expression.</param>
        TValue Get<TExpression, TValue>(TExpression expression, Func<TExpression, TValue> valueFactory) where TExpression : Expression;
    }
}
