/*
 * Caches values derived from expression trees and uses that cache to turn property-access lambdas
 * into compiled getter and setter delegates. ExpressionCache is the entry point behind
 * IExpressionCache and forwards each call to a static ExpressionCache<TExpression, TValue>, so
 * every pair of expression type and value type has its own dictionary. The extension methods build
 * on Get: GetPropertyWithMetadata compiles and caches the delegates, GetProperty passes an empty
 * metadata type, and SetIfNotNullOrEmptyString uses those delegates to write a string only when it
 * changes.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;

using Shared;
using Shared.Expressions;

using Dorlavex.Master.Constants;

namespace Dorlavex.Master.Caches
{
    /// <summary>
    /// Returns the cached value for an expression, running valueFactory to create it when none is
    /// stored yet.
    /// </summary>
    public interface IExpressionCache
    {
        TValue Get<TExpression, TValue>(TExpression expression, Func<TExpression, TValue> valueFactory)
            where TExpression : Expression;
    }

    //Cache per TExpression and TValue type so that we don't need to search through all expressions of all types
    public class ExpressionCache<TExpression, TValue> where TExpression : Expression
    {
        /// <summary>
        /// Process-wide shared instance, which gives one dictionary per closed generic type.
        /// </summary>
        public static ExpressionCache<TExpression, TValue> Instance { get; } = new ExpressionCache<TExpression, TValue>();

        /// <summary>
        /// Keys are matched with ExpressionEqualityComparer.Instance instead of reference equality,
        /// so separately built but equal trees can share one entry.
        /// </summary>
        private ConcurrentDictionary<TExpression, TValue> Cache { get; }

        public TValue Get(TExpression expression, Func<TExpression, TValue> valueFactory)
        {
            // The TryGetValue check first serves hits without going through GetOrAdd. Under
            // contention GetOrAdd may run valueFactory more than once, but only one result is
            // stored and returned.
            if (Cache.TryGetValue(expression, out var value))
                return value;

            return Cache.GetOrAdd(expression, valueFactory);
        }

        public ExpressionCache()
        {
            Cache = new ConcurrentDictionary<TExpression, TValue>(ExpressionEqualityComparer.Instance);
        }
    }

    public class ExpressionCache : IExpressionCache
    {
        public static ExpressionCache Instance { get; } = new ExpressionCache();

        public TValue Get<TExpression, TValue>(TExpression expression, Func<TExpression, TValue> valueFactory) where TExpression : Expression
        {
            return ExpressionCache<TExpression, TValue>.Instance.Get(expression, valueFactory);
        }
    }

    public static class ExpressionCacheExtensions
    {
        private record struct NoMetadata();

        public record struct PropertyWithMetadata<TMetadata, TValue>(TMetadata Metadata, Property<TValue> Property);

        public record struct Property<TValue>(Func<TValue> Get, Func<TValue, TValue> Set);

        // Note: is not very suitable for structs (creates a new object for each get)
        public static PropertyWithMetadata<TMetadata, TValue> GetPropertyWithMetadata<TMetadata, TValue>(this IExpressionCache cache, Expression<Func<TValue>> propertyExpression, Func<MemberExpression, TMetadata> createMetadata)
        {
            // Only a member-access body is accepted, because the setter below assigns to that
            // member.
            if (propertyExpression.Body.NodeType != ExpressionType.MemberAccess)
                throw new ArgumentException("A property member expression is required e.g. () => foo.Bar", nameof(propertyExpression));

            // createMetadata only runs on a cache miss, so a later call for an equal expression
            // gets the metadata from the first call.
            return cache.Get(propertyExpression, expression =>
            {
                var body = (MemberExpression)expression.Body;

                // Use an expression for setting the property
                // If we tried to use an Action<T, U> it would require us to know a common ancestor of TValue and the result of createMetadata
                var setParameter = Expression.Parameter(typeof(TValue));
                // Expression.Assign evaluates to the assigned value, which is why the compiled
                // setter returns the value it wrote. A read-only member makes Assign throw here.
                var setLambda = Expression
                    .Lambda<Func<TValue, TValue>>(
                        Expression.Assign(body, setParameter),
                        setParameter
                    )
                    .Compile();

                var getLambda = expression.Compile();

                return new PropertyWithMetadata<TMetadata, TValue>(
                    createMetadata(body),
                    new (getLambda, setLambda
                ));
            });
        }

        public static bool SetIfNotNullOrEmptyString(this IExpressionCache cache, Expression<Func<string>> propertyExpression, string newValue)
        {
            var (getProperty, setProperty) = cache.GetProperty(propertyExpression);
            // For example, with a current value of "a": a new value of "" or "a" returns false and
            // writes nothing, while "b" is written and returns true.
            if (!string.IsNullOrEmpty(newValue) && getProperty() != newValue)
            {
                setProperty(newValue);
                return true;
            }
            return false;
        }

        public static Property<TValue> GetProperty<TValue>(this IExpressionCache cache, Expression<Func<TValue>> propertyExpression)
        {
            // NoMetadata is a private type, so these entries sit in their own ExpressionCache
            // instance, apart from callers that pass real metadata.
            return cache.GetPropertyWithMetadata(propertyExpression, body => new NoMetadata()).Property;
        }
    }
}
