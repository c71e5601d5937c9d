// Stand-in for Z.EntityFramework.Plus' batch Delete and Update: the EF6 query's own SQL selects the rows, joined on
// the entity's keys to its table, and one DELETE (in batches) or UPDATE statement changes them in the database
// without loading them or going through SaveChanges.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace Z.EntityFramework.Plus
{
    public class BatchDelete
    {
        public int BatchSize { get; set; } = 4000;

        public int BatchDelayInterval { get; set; }
    }

    public static class BatchExtensions
    {
        public static int Delete<T>(this IQueryable<T> query, Action<BatchDelete> batchDeleteBuilder = null)
            where T : class
        {
            var options = new BatchDelete();
            batchDeleteBuilder?.Invoke(options);
            var statement = BatchStatement.For(query);
            var sql = new StringBuilder()
                .Append("DELETE TOP (").Append(options.BatchSize).Append(") A FROM ").Append(statement.Table).Append(" AS A INNER JOIN (")
                .Append(statement.SelectSql).Append(") AS B ON ").Append(statement.KeyJoin).ToString();
            var total = 0;
            int deleted;
            do
            {
                deleted = statement.Execute(sql, new DbParameter[0]);
                total += deleted;
                if (deleted >= options.BatchSize && options.BatchDelayInterval > 0)
                {
                    System.Threading.Thread.Sleep(options.BatchDelayInterval);
                }
            }
            while (deleted >= options.BatchSize);
            return total;
        }

        public static int Update<T>(this IQueryable<T> query, Expression<Func<T, T>> updateFactory)
            where T : class
        {
            if (!(updateFactory.Body is MemberInitExpression memberInit))
            {
                throw new NotSupportedException("The update must be a member initialization: x => new T { Property = value }.");
            }
            var statement = BatchStatement.For(query);
            var setters = new List<string>();
            var parameters = new List<DbParameter>();
            foreach (var binding in memberInit.Bindings.Cast<MemberAssignment>())
            {
                // Values that read the row, such as x.Count + 1, throw here, whereas
                // Z.EntityFramework.Plus turns them into SQL.
                if (ParameterFinder.Uses(binding.Expression, updateFactory.Parameters[0]))
                {
                    throw new NotSupportedException("An update value that reads the row is not supported: " + binding.Member.Name);
                }
                var value = Expression.Lambda(binding.Expression).Compile().DynamicInvoke();
                var parameter = statement.CreateParameter("zzz_BatchUpdate_" + parameters.Count, value);
                parameters.Add(parameter);
                setters.Add("A.[" + statement.ColumnFor(binding.Member.Name) + "] = @" + parameter.ParameterName);
            }
            var sql = "UPDATE A SET " + string.Join(", ", setters) + " FROM " + statement.Table + " AS A INNER JOIN ("
                + statement.SelectSql + ") AS B ON " + statement.KeyJoin;
            return statement.Execute(sql, parameters.ToArray());
        }

        private sealed class BatchStatement
        {
            private ObjectContext _context;
            private ObjectParameterCollection _queryParameters;
            private IDictionary<string, string> _columns;

            public string Table { get; private set; }

            public string SelectSql { get; private set; }

            public string KeyJoin { get; private set; }

            public string ColumnFor(string propertyName) => _columns[propertyName];

            public static BatchStatement For<T>(IQueryable<T> query)
            {
                var objectQuery = query as ObjectQuery<T> ?? GetObjectQuery(query);
                var context = objectQuery.Context;
                var metadata = context.MetadataWorkspace;
                var objectItems = (ObjectItemCollection)metadata.GetItemCollection(DataSpace.OSpace);
                var objectType = metadata.GetItems<EntityType>(DataSpace.OSpace).Single(e => objectItems.GetClrType(e) == typeof(T));
                var entitySet = metadata.GetItems<EntityContainer>(DataSpace.CSpace).Single().EntitySets
                    .Single(s => s.ElementType.Name == objectType.Name);
                var fragment = metadata.GetItems<EntityContainerMapping>(DataSpace.CSSpace).Single().EntitySetMappings
                    .Single(m => m.EntitySet == entitySet).EntityTypeMappings.Single().Fragments.Single();
                var storeSet = fragment.StoreEntitySet;
                var tableName = storeSet.MetadataProperties.Contains("Table") ? storeSet.MetadataProperties["Table"].Value as string : null;
                var columns = fragment.PropertyMappings.OfType<ScalarPropertyMapping>().ToDictionary(p => p.Property.Name, p => p.Column.Name);
                var keyJoin = string.Join(" AND ", entitySet.ElementType.KeyMembers.Select(k => "A.[" + columns[k.Name] + "] = B.[" + k.Name + "]"));
                return new BatchStatement
                {
                    _context = context,
                    _queryParameters = objectQuery.Parameters,
                    _columns = columns,
                    Table = "[" + storeSet.Schema + "].[" + (tableName ?? storeSet.Name) + "]",
                    SelectSql = objectQuery.ToTraceString(),
                    KeyJoin = keyJoin
                };
            }

            public DbParameter CreateParameter(string name, object value)
            {
                var command = ((EntityConnection)_context.Connection).StoreConnection.CreateCommand();
                var parameter = command.CreateParameter();
                parameter.ParameterName = name;
                parameter.Value = value ?? DBNull.Value;
                return parameter;
            }

            public int Execute(string sql, DbParameter[] extraParameters)
            {
                var parameters = _queryParameters.Select(p => CreateParameter(p.Name, p.Value)).Concat(extraParameters).ToArray();
                return _context.ExecuteStoreCommand(sql, parameters);
            }

            private static ObjectQuery<T> GetObjectQuery<T>(IQueryable<T> query)
            {
                const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
                var internalQuery = query.GetType().GetProperty("InternalQuery", flags)?.GetValue(query)
                    ?? throw new NotSupportedException("The query is not an Entity Framework query.");
                return (ObjectQuery<T>)internalQuery.GetType().GetProperty("ObjectQuery", flags).GetValue(internalQuery);
            }
        }

        private sealed class ParameterFinder : ExpressionVisitor
        {
            private readonly ParameterExpression _parameter;
            private bool _found;

            private ParameterFinder(ParameterExpression parameter)
            {
                _parameter = parameter;
            }

            public static bool Uses(Expression expression, ParameterExpression parameter)
            {
                var finder = new ParameterFinder(parameter);
                finder.Visit(expression);
                return finder._found;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                _found |= node == _parameter;
                return node;
            }
        }
    }
}
