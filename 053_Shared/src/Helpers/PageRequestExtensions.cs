using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Shared.Helpers
{
    /// <summary>
    /// Sorting and paging of any query by a <see cref="PageRequest"/> or its parts. Sort columns
    /// are property names matched case-insensitively, and may be dotted paths such as
    /// "Owner.Name". A Skip or Take of 0 leaves that step out.
    /// </summary>
    public static class PageRequestExtensions
    {
        /// <summary>
        /// A null request leaves the query as it is. An unknown sort column throws.
        /// </summary>
        public static IQueryable<T> ApplyPageRequest<T>(this IQueryable<T> query, PageRequest request)
        {
            if (request == null)
            {
                return query;
            }

            return query.ApplyQuery(request.SortColumn, request.SortDescending, request.Skip, request.Take);
        }

        /// <summary>
        /// Always sorts, so the query can be paged by Entity Framework (which needs an order
        /// before Skip): by the request's sort column when the type has it, else by
        /// defaultSortColumn. A null request sorts by defaultSortColumn and returns every row.
        /// </summary>
        public static IQueryable<T> ApplyPageRequestSafely<T>(this IQueryable<T> query, PageRequest request, string defaultSortColumn)
        {
            var sortColumn = request?.SortColumn;
            if (string.IsNullOrWhiteSpace(sortColumn) || GetPropertyPath(typeof(T), sortColumn) == null)
            {
                sortColumn = defaultSortColumn;
            }

            return query.ApplyQuery(sortColumn, request?.SortDescending ?? false, request?.Skip ?? 0, request?.Take ?? 0);
        }

        public static IQueryable<T> ApplyQuery<T>(this IQueryable<T> query, string sortColumn, bool sortDescending = false, int skip = 0, int take = 0)
        {
            if (!string.IsNullOrWhiteSpace(sortColumn))
            {
                var path = GetPropertyPath(typeof(T), sortColumn)
                    ?? throw new ArgumentException($"Sort property {sortColumn} does not exist on type {typeof(T).Name}.", nameof(sortColumn));

                var parameter = Expression.Parameter(typeof(T), "x");
                Expression body = parameter;
                foreach (var property in path)
                {
                    body = Expression.Property(body, property);
                }

                var keySelector = Expression.Lambda(body, parameter);
                var methodName = sortDescending ? nameof(Queryable.OrderByDescending) : nameof(Queryable.OrderBy);
                query = query.Provider.CreateQuery<T>(Expression.Call(typeof(Queryable), methodName, new[] { typeof(T), body.Type }, query.Expression, Expression.Quote(keySelector)));
            }

            if (skip > 0)
            {
                query = query.Skip(skip);
            }

            if (take > 0)
            {
                query = query.Take(take);
            }

            return query;
        }

        /// <summary>
        /// The properties along a dotted path, or null when any segment is missing.
        /// </summary>
        private static PropertyInfo[] GetPropertyPath(Type type, string path)
        {
            var segments = path.Split('.');
            var properties = new PropertyInfo[segments.Length];
            for (var i = 0; i < segments.Length; i++)
            {
                var property = type.GetProperty(segments[i], BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                if (property == null)
                {
                    return null;
                }

                properties[i] = property;
                type = property.PropertyType;
            }

            return properties;
        }
    }
}
