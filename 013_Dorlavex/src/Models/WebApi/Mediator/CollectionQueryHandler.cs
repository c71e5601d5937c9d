/*
 * Runs a CollectionQuery against Entity Framework. It starts from InitialQueryable or the whole
 * entity set, applies an optional sort built as an expression tree, counts the rows, then pages
 * and maps them to web API objects. The row count is kept in a field, and the handler exposes it
 * through Decoration. Decoration is therefore only meaningful after Handle has run.
 */
using Dorlavex.Database;
using Dorlavex.Models.Mappers;
using Dorlavex.MultiLingual.LanguageResources;
using Shared.CQS;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace Dorlavex.Models.WebApi.Mediator
{
    public class CollectionQueryHandler<ApiType, EntityType> : IQueryHandler<CollectionQuery, IEnumerable<WebApiObject>>,
        IHasContentResponseDecoration where ApiType : WebApiObject
       where EntityType : class
    {
        public CollectionQueryHandler(DbContext context, WebApiToMasterMapper<ApiType, EntityType> mapper)
        {
            Context = context;
            Mapper = mapper;
        }

        /// <summary>
        /// A new decoration is built on every read, carrying the count stored by the last Handle
        /// call. Before any call it reports 0.
        /// </summary>
        public ContentResponseDecoration Decoration => new ContentResponseDecoration { TotalCount = OverallTotal };

        /// <summary>
        /// Callers can set this to a pre-filtered query. When it is null, every row of the entity
        /// set is used.
        /// </summary>
        public IQueryable<EntityType> InitialQueryable { get; set; }

        public IEnumerable<WebApiObject> Handle(CollectionQuery query)
        {
            var queryable = InitialQueryable ?? Context.Set<EntityType>().AsQueryable();

            if (!String.IsNullOrWhiteSpace(query.SortColumn))
            {
                // The web API column name is translated to an entity property. A name with no
                // mapping throws, rather than sorting on an unknown member.
                var sortColumn = Mapper.WebApiToMasterProperty(query.SortColumn);
                if (sortColumn == null)
                {
                    throw new ArgumentException(Language.SortColumnDoesNotExist);
                }

                var type = typeof(EntityType); // Type of the object being sorted

                var parameter = Expression.Parameter(type, "x"); // x => x[sortedProperty]

                var exp = Expression.Property(parameter, sortColumn.Name);
                var sortExpression = Expression.Lambda(exp, parameter);

                string method = query.SortDescending ? "OrderByDescending" : "OrderBy";
                // Calls Queryable.OrderBy or OrderByDescending with the entity and property types
                // as generic arguments. This keeps the sort inside the provider's query instead of
                // sorting in memory.
                MethodCallExpression expression = Expression.Call(typeof(Queryable),
                    method, new Type[] { type, sortColumn.PropertyType }, queryable.Expression, sortExpression);

                queryable = queryable.Provider.CreateQuery<EntityType>(expression);
            }

            // Counting before Skip and Take gives the unpaged total. For example, with 95 rows,
            // Skip 20 and Take 10, TotalCount is 95 and ten rows (21–30) are returned.
            OverallTotal = queryable.Count();

            if (query.Skip != 0)
            {
                queryable = queryable.Skip(query.Skip);
            }

            if (query.Take != 0)
            {
                queryable = queryable.Take(query.Take);
            }

            // Includes passes through unchanged, so the mapper decides what extra data each item
            // carries.
            return Mapper.MasterToWebApiMany(queryable, query.Includes);
        }

        private DbContext Context;

        private WebApiToMasterMapper<ApiType, EntityType> Mapper;

        private int OverallTotal;
    }
}
