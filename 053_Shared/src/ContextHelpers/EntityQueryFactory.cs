/*
 * Builds Entity Framework queries for one entity type in a fixed order: filter by the attributed
 * properties of a request object, sort by a property name or dotted path, count, then skip and
 * take. Request and sort names are model property names, which the optional mapping provider
 * translates to entity names before lookup. Each step is added to the query as a Queryable call in
 * an expression tree built by reflection, so the database provider translates the whole query.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Shared.Extensions;
using Shared.Helpers;

namespace Shared.ContextHelpers
{
    public sealed class EntityQueryFactory<EntityType> : IEntityQueryFactory<EntityType> where EntityType : class
    {
        public EntityQueryFactory(DbSet<EntityType> dbSet, IModelToEntityPropertiesMappingProvider modelToEntityPropertiesMappingProvider = null)
        {
            EntityDbSet = dbSet;
            IModelToEntityPropertiesMappingProvider = modelToEntityPropertiesMappingProvider;
        }


        private DbSet<EntityType> EntityDbSet { get; }

        private IModelToEntityPropertiesMappingProvider IModelToEntityPropertiesMappingProvider { get; }


        public IQueryable<EntityType> GetDBSetQuery()
        {
            return EntityDbSet.AsQueryable();
        }

        /// <summary>
        /// Filters with the request's own attributed properties, then takes the sort and paging
        /// values from it. A null request leaves the query unfiltered, unsorted and unpaged, so the
        /// call returns the whole set with its row count.
        /// </summary>
        public (IQueryable<EntityType> q, int totalCount) GetEntityPageQueryWithTotalCount(IQueryable<EntityType> queryToPaginate = null, PageRequest pageRequest = null)
        {
            var filteredQuery = GetFilteredEntityQuery(queryToPaginate, pageRequest);
            
            var sortColumn = pageRequest?.SortColumn;
            var sortDescending = pageRequest?.SortDescending ?? false;
            var skip = pageRequest?.Skip ?? 0;
            var take = pageRequest?.Take ?? 0;

            return GetEntityPageQueryWithTotalCount(filteredQuery, sortColumn, sortDescending, skip, take);
        }

        /// <summary>
        /// totalCount covers the filtered, sorted rows before Skip and Take. A zero skip or take
        /// leaves that step out, so take 0 means no limit. Entity Framework skips only ordered
        /// rows, so a skip with no sort column, over a query the caller has not ordered, orders by ID.
        /// </summary>
        public (IQueryable<EntityType> q, int totalCount) GetEntityPageQueryWithTotalCount(IQueryable<EntityType> queryToPaginate = null, string sortColumn = null, bool sortDescending = false, int skip = 0, int take = 0)
        {
            // IsOrdered on a null query is false, so a call with no query, no sort column and skip
            // 10 sorts by ID.
            if (skip != 0 && string.IsNullOrWhiteSpace(sortColumn) && !IsOrdered(queryToPaginate?.Expression))
            {
                sortColumn = "ID";
            }

            var query = GetEntityQueryWithSorting(queryToPaginate, sortColumn, sortDescending);
            var totalCount = query.Count();

            if (skip != 0)
            {
                // The lambda overloads from System.Data.Entity let Entity Framework send skip and
                // take as parameters instead of literals baked into the query text.
                query = query.Skip(() => skip);
            }
            if (take != 0)
            {
                query = query.Take(() => take);
            }
            
            return (query, totalCount);
        }



        /// <summary>
        /// Returns one predicate term for a request property, or null so that the property adds no
        /// condition. Null comes back when no matching entity property is found, when the entity
        /// property's type cannot take the request property's type, or when the request value is
        /// null. An int request value against an int? entity property passes the type check and is
        /// converted to int?; an int? request against an int entity property is dropped.
        /// </summary>
        private Expression CreateComparisonExpression(System.Type sourceType, Expression sourceParameterExpression, object targetObject, PropertyAndFilterAttribute targetPropertyAndFilterAttribute)
        {
            var sourcePropertyName = targetPropertyAndFilterAttribute.Property.Name;

            // The request property's name is treated as a model name and swapped for its mapped
            // entity name when the map has one.
            if (IModelToEntityPropertiesMappingProvider?.ModelToEntityPropertiesMap?.ContainsKey(sourcePropertyName) == true)
            {
                sourcePropertyName = IModelToEntityPropertiesMappingProvider.ModelToEntityPropertiesMap[sourcePropertyName];
            }

            var sourceProperty = sourceType.GetProperty(sourcePropertyName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);

            if (sourceProperty == null || !sourceProperty.PropertyType.IsAssignableFrom(targetPropertyAndFilterAttribute.Property.PropertyType))
            {
                return null;
            }
            if (targetPropertyAndFilterAttribute.Property.GetValue(targetObject) == null)
            {
                return null;
            }

            // The request value enters the tree as a property read on the request object, so it is
            // read when the query is translated, not here.
            var targetExpression = Expression.Property(Expression.Constant(targetObject), targetPropertyAndFilterAttribute.Property.Name);

            if (targetPropertyAndFilterAttribute.FilterAttribute.MatchType == FilterPropertyMatchType.Like)
            {
                // The parameterless ToLower is picked explicitly because string also has a ToLower
                // that takes a culture.
                var sourceToLowerMi = typeof(string).GetMethod(nameof(string.ToLower), System.Type.EmptyTypes);
                Expression sourceToLowerCallExpression = Expression.Call(Expression.Property(sourceParameterExpression, sourcePropertyName), sourceToLowerMi);
                
                var containsMi = typeof(string).GetMethod(nameof(string.Contains), new [] { typeof(string) });
                // Only the entity side is lowered; the request value is passed to Contains as it
                // is.
                return Expression.Call(sourceToLowerCallExpression, containsMi, targetExpression);
            }
            Expression sourceExpression = Expression.PropertyOrField(sourceParameterExpression, sourcePropertyName);
            Expression prospectiveExpression = targetExpression.Type == sourceExpression.Type ? (Expression)targetExpression : Expression.Convert(targetExpression, sourceExpression.Type);

            return Expression.Equal(sourceExpression, prospectiveExpression);
        }

        /// <summary>
        /// Folds the terms left to right, so a, b and c under And give (a &amp;&amp; b) &amp;&amp;
        /// c. A single term comes back unchanged. An empty list gives null, which callers treat as
        /// no group. Two or more terms under a group type other than And or Or also give null.
        /// </summary>
        private Expression CreateExpressionForGroup(IList<Expression> expressions, FilterPropertyGroupType groupType)
        {
            if (expressions.Count == 1)
            {
                return expressions.First();
            }

            Expression expressionResult = null;
            foreach (var expression in expressions)
            {
                if (expressionResult == null)
                {
                    expressionResult = expression;
                    continue;
                }

                if (groupType == FilterPropertyGroupType.Or)
                {
                    expressionResult = Expression.OrElse(expressionResult, expression);
                }
                else if (groupType == FilterPropertyGroupType.And)
                {
                    expressionResult = Expression.AndAlso(expressionResult, expression);
                }
                else
                {
                    return null;
                }
            }

            return expressionResult;
        }

        /// <summary>
        /// True when an OrderBy or ThenBy lies under the query's filters, e.g. Where over OrderBy.
        /// </summary>
        internal static bool IsOrdered(Expression expression)
        {
            // Only the first argument, which is the source for Queryable operators, is followed
            // downward. StartsWith also matches the Descending forms, and a constant root or a
            // null expression ends the walk with false.
            return expression is MethodCallExpression call && call.Arguments.Count > 0
                && (call.Method.Name.StartsWith("OrderBy") || call.Method.Name.StartsWith("ThenBy") || IsOrdered(call.Arguments[0]));
        }

        /// <summary>
        /// A null query starts from the whole set. The sort column is mapped from its model name,
        /// then walked one dotted segment at a time, so "Customer.Name" gives x =&gt;
        /// x.Customer.Name; a segment that is not found throws. The sort is added as a new OrderBy,
        /// not a ThenBy, and with no column the query is rebuilt from its own expression unchanged.
        /// </summary>
        private IQueryable<EntityType> GetEntityQueryWithSorting(IQueryable<EntityType> queryToSort = null, string sortColumn = null, bool sortDescending = false)
        {
            var query = queryToSort;
            if (query == null)
            {
                query = GetDBSetQuery();
            }

            var sourceType = typeof(EntityType);
            var callExpression = query.Expression;

            if (!string.IsNullOrWhiteSpace(sortColumn))
            {
                if (IModelToEntityPropertiesMappingProvider?.ModelToEntityPropertiesMap?.ContainsKey(sortColumn) == true)
                {
                    sortColumn = IModelToEntityPropertiesMappingProvider.ModelToEntityPropertiesMap[sortColumn];
                }

                var sortParameterExpression = Expression.Parameter(sourceType, "x");
                Expression expressionPart = sortParameterExpression;

                var sortPropertyType = sourceType;
                foreach (var sortProperty in sortColumn.Split('.'))
                {
                    var sortPropertyInfo = sortPropertyType.GetProperty(sortProperty, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                    if (sortPropertyInfo == null)
                    {
                        throw new System.Exception($"Sort property {sortColumn} does not exist on entity type {sourceType.Name}.");
                    }

                    sortPropertyType = sortPropertyInfo.PropertyType;
                    expressionPart = Expression.PropertyOrField(expressionPart, sortPropertyInfo.Name);
                }

                var sortExpressionLambda = Expression.Lambda(expressionPart, sortParameterExpression);
                var sortMethodName = sortDescending ? "OrderByDescending" : "OrderBy";
                // The generic arguments are the entity type and the type of the last segment,
                // which must match the lambda's return type.
                callExpression = Expression.Call(typeof(Queryable), sortMethodName, new[] { sourceType, sortPropertyType }, callExpression, sortExpressionLambda);
            }

            query = query.Provider.CreateQuery<EntityType>(callExpression);
            return query;
        }

        /// <summary>
        /// Reads FilterProperty attributes from the request's runtime type, builds an And group and
        /// an Or group of terms, and adds one Where that requires both. For example, And on Status
        /// with Or on Name and Email gives (Name || Email) &amp;&amp; Status.
        /// </summary>
        private IQueryable<EntityType> GetFilteredEntityQuery(IQueryable<EntityType> queryToFilter = null, object pageRequest = null)
        {
            var query = queryToFilter;
            if (query == null)
            {
                query = GetDBSetQuery();
            }

            if (pageRequest == null)
            {
                return query;
            }

            var sourceType = typeof(EntityType);
            var callExpression = query.Expression;
            // All terms share this parameter instance, which the final Where lambda binds.
            var parameterExpression = Expression.Parameter(sourceType, "x");

            void PopulateExpressions(IList<Expression> expressions, IEnumerable<PropertyAndFilterAttribute> propertyAndFilters)
            {
                foreach (var propertyAndFilter in propertyAndFilters)
                {
                    var expression = CreateComparisonExpression(sourceType, parameterExpression, pageRequest, propertyAndFilter);
                    if (expression != null)
                    {
                        expressions.Add(expression);
                    }
                }
            }

            var filters = GetPropertyAndFilterAttributesByGroupType(pageRequest);

            // A lookup returns an empty sequence for a missing key, so a request with no Or
            // properties still works here.
            var andFilters = filters[FilterPropertyGroupType.And];
            var orFilters = filters[FilterPropertyGroupType.Or];

            var andExpressions = new List<Expression>();
            var orExpressions = new List<Expression>();

            PopulateExpressions(andExpressions, andFilters);
            PopulateExpressions(orExpressions, orFilters);

            var andGroupResult = CreateExpressionForGroup(andExpressions, FilterPropertyGroupType.And);
            var orGroupResult = CreateExpressionForGroup(orExpressions, FilterPropertyGroupType.Or);
            
            // With no terms left, for example when every filter property is null, the query is
            // returned without a Where.
            if (andGroupResult == null && orGroupResult == null)
            {
                return query;
            }

            var expressionResult = andGroupResult != null && orGroupResult != null ? Expression.AndAlso(orGroupResult, andGroupResult) : (andGroupResult ?? orGroupResult);

            callExpression = Expression.Call(typeof(Queryable), "Where", new[] { query.ElementType }, callExpression, Expression.Lambda(expressionResult, parameterExpression));
            query = query.Provider.CreateQuery<EntityType>(callExpression);

            return query;
        }

        /// <summary>
        /// Keeps public instance properties that carry FilterPropertyAttribute and are a value type
        /// or string. A Like filter is kept only on string properties, so Like on an int property
        /// is dropped. A null object gives an empty lookup.
        /// </summary>
        private ILookup<FilterPropertyGroupType, PropertyAndFilterAttribute> GetPropertyAndFilterAttributesByGroupType(object obj)
        {
            var filters = new List<PropertyAndFilterAttribute>();

            if (obj == null)
            {
                return filters.ToLookup((x) => x.FilterAttribute.GroupType, (x) => x);
            }

            var properties = obj.GetType().GetProperties(BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public).Where(p => p.IsDefined(typeof(FilterPropertyAttribute)) && (p.PropertyType.IsValueType || p.PropertyType.Equals(typeof(string))));

            foreach (var prop in properties)
            {
                var fa = prop.GetCustomAttribute<FilterPropertyAttribute>();
                if (fa.MatchType != FilterPropertyMatchType.Like || prop.PropertyType.Equals(typeof(string))) // this to ensure, that 'Like' filter is used only with strings
                {
                    filters.Add(new PropertyAndFilterAttribute() { Property = prop, FilterAttribute = fa });
                }
            }

            return filters.ToLookup((x) => x.FilterAttribute.GroupType, (x) => x);
        }

        private class PropertyAndFilterAttribute
        {
            public FilterPropertyAttribute FilterAttribute { get; set; }
            public PropertyInfo Property { get; set; }
        }
    }
}
