/*
 * Result of the comparison: old names of removed details, and old-to-new name pairs for renamed
 * ones.
 */
using System.Collections.Generic;

namespace Dorlavex.FS.StatementStructure.AccountMappingUpdates
{
    public class GetStatementDetailDifferencesResponse
    {
        public IEnumerable<string> DeletedGroups { get; set; }
        public IEnumerable<StatementDetailRename> RenamedGroups { get; set; }
    }
}
