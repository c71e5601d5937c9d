/*
 * Looks up Account entities by code with one SQL query. For each requested code it returns the
 * entity's property values and the entity it belongs to in every child dimension. The dimension
 * metadata decides which columns are selected and which tables are joined. Rows are matched back
 * to the codes in input order, and codes without a row get DBNull values and the "###" placeholder
 * code.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query.QueryProcessing;
using Shared.CQS;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dorlavex.Query.Finance.Utilities
{
    public static class EntityUtilities
    {
        public static IEnumerable<EntityInfo> GetAccountEntityInfo(
            IQueryHandler<QuerySqlRunnerQuery, DataTable> sqlRunner,
            DatabaseMetadata databaseMetadata,
            ICollection<string> codes)
        {
            return GetEntityInfo(sqlRunner, databaseMetadata, "Account", codes);
        }

        private static IEnumerable<EntityInfo> GetEntityInfo(
            IQueryHandler<QuerySqlRunnerQuery, DataTable> sqlRunner,
            DatabaseMetadata databaseMetadata,
            string dimensionName,
            ICollection<string> codes)
        {
            var schema = $"{Shared.Sql.Sql.Escape(databaseMetadata.DatabaseName)}.[dbo]";
            // Single throws unless exactly one dimension has this name; only properties with a
            // positive ID are read, both here and when building results.
            var dimension = databaseMetadata.Dimensions.Single(d => d.Name == dimensionName);
            var properties = dimension.Properties.Where(p => p.ID > 0).Select(p => (p.Name, p.ID)).ToArray();
            // Child dimensions are those naming this one as Parent; their columns are aliased
            // e{ID} and e{ID}_Cat_{propertyID} so they cannot clash with the main dimension's
            // unaliased LinkField and Cat_ columns.
            var childDimensions = databaseMetadata.Dimensions.Where(d => d.Parent == dimensionName).ToArray();
            var childDimensionFields = childDimensions.SelectMany(d =>
            {
                var entityId = $"e{d.ID}.LinkField e{d.ID}";
                var childProperties = d.Properties.Where(p => p.ID > 0).Select(p => $"e{d.ID}.Cat_{p.ID} e{d.ID}_Cat_{p.ID}");
                return new[] { entityId }.Concat(childProperties).ToArray();
            });
            // For dimension 3 with property 1 and child 7 with property 2: SELECT
            // e3.LinkField,e3.Cat_1,e7.LinkField e7,e7.Cat_2 e7_Cat_2 FROM schema.[Entity_3] e3
            // JOIN schema.[Entity_7] e7 ON e3.Grp_7 = e7.ID WHERE e3.LinkField in ('A', 'B');
            // quotes in codes are doubled.
            var query =
                $"SELECT " +
                $"{string.Join(",", new[] { $"e{dimension.ID}.LinkField" }.Concat(properties.Select(t => $"e{dimension.ID}.Cat_{t.ID}")).Concat(childDimensionFields))} " +
                $"FROM {schema}.[Entity_{dimension.ID}] e{dimension.ID} " +
                $"{string.Join(" ", childDimensions.Select(d => $"JOIN {schema}.[Entity_{d.ID}] e{d.ID} ON e{dimension.ID}.Grp_{d.ID} = e{d.ID}.ID"))} " +
                $"WHERE e{dimension.ID}.LinkField in ({string.Join(", ", codes.Select(code => $"'{code?.Replace("'", "''")}'"))})";
            var data = sqlRunner.Handle(new QuerySqlRunnerQuery { Sql = query }).AsEnumerable();
            // GroupJoin yields one result per code in input order, so a repeated code gives a
            // repeated result; SingleOrDefault throws if two rows share a LinkField.
            return codes.GroupJoin(data, c => c, r => r.Field<string>("LinkField"), (code, matched) =>
            {
                var row = matched.SingleOrDefault();
                // The joins are inner joins, so an entity missing a row in any child table lands
                // here too, not only an unknown code.
                if (row == null)
                {
                    return new EntityInfo(
                        new DimensionEntity(
                            dimensionName,
                            code,
                            properties.ToDictionary(t => t.Name, _ => (object)DBNull.Value)),
                        childDimensions.Select(d =>
                            new DimensionEntity(
                                d.Name,
                                "###",
                                d.Properties.Where(p => p.ID > 0).ToDictionary(p =>p.Name, _ => (object)DBNull.Value))).ToArray());
                }
                return new EntityInfo(
                    new DimensionEntity(
                        dimensionName,
                        code,
                        properties.ToDictionary(t => t.Name, t => row[$"Cat_{t.ID}"])),
                    childDimensions.Select(d =>
                        new DimensionEntity(
                            d.Name,
                            row[$"e{d.ID}"].ToString(),
                            d.Properties.Where(p => p.ID > 0).ToDictionary(p => p.Name, p => row[$"e{d.ID}_Cat_{p.ID}"])))
                        .ToArray());
            });
        }
    }
}
