/*
 * Builds inner joins from a fact source to entity tables and concatenates rendered joins into one
 * SQL fragment.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Query;
using Shared.Extensions;
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    internal static class JoinCollectionExtensions
    {
        public static IEnumerable<IJoin> AsJoinsWith(this IEnumerable<EntityTable> entityTables, IFactSource factSource)
        {
            // One join per entity table: dimension 7 gives inner join Entity_7 on the fact
            // source's Branch_7 = Entity_7.ID.
            return entityTables.Select(entityTable =>
                new Join(JoinType.Inner,
                    () => new JoinParticipant(factSource.Name, (Identifier)$"Branch_{entityTable.RepresentDimensionID}"),
                    () => new JoinParticipant(entityTable.Name, entityTable.IdColumnName)
                ));
        }

        public static string GetSqlFragment(this IEnumerable<IJoin> joins)
        {
            // No separator is added since each join ends with a newline; no joins gives an empty
            // string.
            return joins.Select(j => j.ToString()).Join(string.Empty);
        }
    }
}
