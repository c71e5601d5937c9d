/*
 * Builds the set of dimension column names that belong to statements other than the current one.
 * Handle merges two sources into one HashSet: the top-level dimensions of the other statements in
 * query.Statements, matched by ID, and the custom-statement dimensions in the database metadata
 * whose statement key differs from the current name. Both sources pass through
 * AccountMappingPrefixHelper.PrefixedColumnName, so the result holds only prefixed names, with
 * duplicates collapsed.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.Controllers.API.Databases
{
    public class GetAllDimensionsThatAreNotForTheCurrentStatement : IQueryHandler<GetAllDimensionsThatAreNotForTheCurrentStatementQuery, IEnumerable<string>>
    {
        public IEnumerable<string> Handle(GetAllDimensionsThatAreNotForTheCurrentStatementQuery query)
        {
            var hashSet = new HashSet<string>();
            var otherStatementTopLevelDimensions = GetListOfOtherStatementTopLevelDimensions(query.Statements, query.CurrentStatementID);
            hashSet.UnionWith(otherStatementTopLevelDimensions);
            var irrelevantCustomDimensions = GetListOfAllIrrelevantCustomDimensions(query.DatabaseMetadata, query.CurrentStatementName);
            hashSet.UnionWith(irrelevantCustomDimensions);
            return hashSet;
        }

        private static IEnumerable<string> GetListOfAllIrrelevantCustomDimensions(DatabaseMetadata databaseMetadata, string currentStatementName)
        {
            var additionalDimensionsDataForCustomStatements = databaseMetadata.AdditionalDimensionsDataForCustomStatement;

            var hashSet = new HashSet<string>();
            // Custom dimensions are grouped per statement name in the dictionary. Entries keyed by
            // the current name are skipped and the rest are flattened, so a dimension shared by
            // two other statements is added once.
            foreach (var namesAndGlobalIds in additionalDimensionsDataForCustomStatements.Where(dictionary => dictionary.Key != currentStatementName)
                .SelectMany(customDimension => customDimension.Value))
            {
                hashSet.Add(AccountMappingPrefixHelper.PrefixedColumnName(namesAndGlobalIds.Name));
            }

            return hashSet;
        }

        private static IEnumerable<string> GetListOfOtherStatementTopLevelDimensions(IEnumerable<Statement> statements, Identity.StatementId currentStatementID)
        {
            var hashSet = new HashSet<string>();
            // The current statement is matched by ID, not by name. A top-level dimension of
            // exactly "Category" is never included, and a null one is skipped below rather than
            // passed to the prefix helper.
            foreach (var statement in statements.Where(statement => statement.ID != currentStatementID.Value && statement.TopLevelDimension != "Category"))
            {
                if (statement.TopLevelDimension != null)
                    hashSet.Add(AccountMappingPrefixHelper.PrefixedColumnName(statement.TopLevelDimension));
            }

            return hashSet;
        }
    }

    public class GetAllDimensionsThatAreNotForTheCurrentStatementQuery : IQuery<IEnumerable<string>>
    {
        public Identity.StatementId CurrentStatementID { get; set; }
        public string CurrentStatementName { get; set; }
        public DatabaseMetadata DatabaseMetadata { get; set; }
        public IEnumerable<Statement> Statements { get; set; }
    }
}
