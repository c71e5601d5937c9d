/*
 * Pairs each dimension's fact column with the value that a retained earnings record should carry
 * for it, taking dimensions in Position order.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FluentSql.Expression;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements.RetainedEarnings
{
    internal static class QueryGenerationUtilities
    {
        public static IList<KeyValuePair<Identifier, string>> GetRetainedEarningsOrderedBranchValuePairs(
            RetainedEarningsBranchEntityRecord record, IEnumerable<Dimension> allDimensions)
        {
            return allDimensions.OrderBy(d => d.Position).Select(branch =>
            {
                var key = branch.FactObjectColumnName;

                string value;
                // Precedence runs top to bottom: BuildID 1 takes the entity Id, then a group
                // mapping entry, then the record's own branch, and any other dimension pairs the
                // column with its own name. So a dimension that is in the mapping and also equals
                // BranchId gets the group entity ID, not EntityId.
                if (branch.BuildID == 1)
                { // Account Branch
                    value = record.RetainedEarningsEntity.Id.ToString();
                }
                else if (record.RetainedEarningsEntity.GroupIdToGroupEntityIdMapping.TryGetValue(branch.BuildID,
                    out var retainedEarningsGroupEntityId))
                {
                    value = retainedEarningsGroupEntityId.ToString();
                }
                else if (branch.BuildID == record.BranchId)
                {
                    value = record.EntityId.ToString();
                }
                else
                {
                    value = branch.FactObjectColumnName.ToString();
                }

                return new KeyValuePair<Identifier, string>(key, value);
            }).ToArray();
        }
    }
}
