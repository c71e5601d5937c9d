/*
 * Loads one row of dbo.[Entity_1] by ID and turns it into an entity holding that ID, its
 * LinkField, and a map from group number to group entity ID. The map is built from every column
 * whose name starts with Grp_.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements.RetainedEarnings
{
    public class RetainedEarningsEntity
    {
        public int Id { get; }
        public string LinkField { get; }

        public IReadOnlyDictionary<int, int> GroupIdToGroupEntityIdMapping { get; }

        public RetainedEarningsEntity(int id, string linkField, IReadOnlyDictionary<int, int> groupIdToGroupEntityIdMapping)
        {
            Id = id;
            LinkField = linkField;
            GroupIdToGroupEntityIdMapping = groupIdToGroupEntityIdMapping;
        }

        public static RetainedEarningsEntity Create(IWrappedDBConnection buildDbConnection, int entityId)
        {
            var entityDataTable = buildDbConnection.DataTable("select * from dbo.[Entity_1] where [ID] = @retainedEarningsID", new SqlParameter("retainedEarningsID", entityId));
            // Zero matching rows or several matching rows raise InvalidOperationException, which
            // reports the count found.
            if(entityDataTable.Rows.Count != 1)
            {
                throw new System.InvalidOperationException($"Expected single retained earnings entity with ID of {entityId}, found {entityDataTable.Rows.Count}.");
            }
            var entityRow = entityDataTable.Rows[0];
            var linkField = (string)entityRow["LinkField"];

            var groupIdToGroupEntityIdMapping = new Dictionary<int, int>();

            // Columns come from the table schema, so every Grp_ column lands in the map; for
            // example, column Grp_7 holding 15 gives the entry 7 → 15.
            foreach (var groupIDColumn in entityDataTable.Columns.Cast<System.Data.DataColumn>().Where(col => col.ColumnName.StartsWith("Grp_")))
            {
                // The int cast needs each Grp_ column to hold a non-null integer.
                groupIdToGroupEntityIdMapping[GetGroupId(groupIDColumn.ColumnName)] = (int)entityRow[groupIDColumn];
            }

            var retainedEarningsEntity = new RetainedEarningsEntity(entityId, linkField, groupIdToGroupEntityIdMapping);
            return retainedEarningsEntity;
        }

        private static int GetGroupId(string groupColumnName)
        {
            // A suffix that is not an integer makes Int32.Parse throw FormatException.
            return System.Int32.Parse(groupColumnName.Replace("Grp_", string.Empty));
        }
    }
}
