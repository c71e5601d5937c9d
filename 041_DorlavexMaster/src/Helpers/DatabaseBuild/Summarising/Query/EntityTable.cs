/*
 * Names the entity table a summarising query joins to for one dimension, deriving the name from
 * the dimension ID; a Dimension converts to it implicitly.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql;
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Query
{
    internal class EntityTable : IDbObject
    {
        public Identifier IdColumnName { get; } = (Identifier)"ID";

        public EntityTable(Dimension dimension)
        {
            RepresentDimensionID = dimension.ID;

            // A dimension with ID 7 gives the name Entity_7.
            Name = (Identifier)$"Entity_{RepresentDimensionID}";
        }

        public int RepresentDimensionID { get; }

        public Identifier Name { get; }

        public static implicit operator EntityTable(Dimension dimension) => new EntityTable(dimension);
    }
}
