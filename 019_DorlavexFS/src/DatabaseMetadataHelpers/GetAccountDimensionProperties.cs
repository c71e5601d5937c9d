/*
 * Reads dimension metadata for financial statements. ForMetadata picks the one dimension named
 * Account, case-insensitively; Single throws if there is none or more than one. The query handler
 * finds the dimensions a named statement may use: for a Trial Balance type it returns an empty
 * set, otherwise the statement's own top-level dimension plus every dimension no other statement
 * claims.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Models;
using Shared.CQS;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FS.DatabaseMetadataHelpers
{ 
   public static class GetAccountDimensionProperties
    {
        public static List<Property> ForMetadata(DatabaseMetadata metadata)
        {
           return metadata.Dimensions.Single(d => d.Name.CaseInsensitiveEquals("Account")).Properties;
        }
    }

    public class ListRelevantDimensionsForStatement: IQueryHandler<ListRelevantDimensionsForStatementQuery, ISet<string>>
    {
      
       public ISet<string> Handle(ListRelevantDimensionsForStatementQuery query)
        {
            
            var relevantDimensions = new HashSet<string>();

            // First throws if no statement has exactly this name.
            Statement statement = query.Statements.First(candidate => candidate.Name == query.StatementName);

            //for trial balance we send all the dimensions, no matter available statements
            if (statement.Type == "Trial Balance") return relevantDimensions;

            relevantDimensions.Add(statement.TopLevelDimension);

            relevantDimensions.UnionWith(GetRelevantDimensionsForStatement(statement, query.Statements, query.DatabaseMetadata));
            
            return relevantDimensions;
        }

        private IEnumerable<string> GetRelevantDimensionsForStatement(Statement statement, IEnumerable<Statement> availableStatements, DatabaseMetadata databaseMetadata)
        {
            // Example: statements with top-level dimensions Category and Classification, metadata
            // dimensions Account, Category, Classification, Region; for the Category statement
            // this yields Account and Region, and Handle re-adds Category.
            var dimensionsToExclude = new HashSet<string>(availableStatements.Select(availableStatement => availableStatement.TopLevelDimension));
            if (databaseMetadata.AdditionalDimensionsDataForCustomStatement != null)
            {
                // Entries keyed by the current statement's own name are kept, so its additional
                // dimensions stay available.
                dimensionsToExclude.UnionWith(
                    databaseMetadata.AdditionalDimensionsDataForCustomStatement
                        .Where(entry => entry.Key != statement.Name)
                        .SelectMany(entry => entry.Value.Select(item => item.Name)));
            }

            return databaseMetadata.Dimensions.Select(dimension => dimension.Name).Where(dimensionName => !dimensionsToExclude.Contains(dimensionName));
        }
    }

    public class ListRelevantDimensionsForStatementQuery : IQuery<ISet<string>>
    {
        public string StatementName { get; set; }
        public DatabaseMetadata DatabaseMetadata { get; set; }
        public IEnumerable<Statement> Statements { get; set; }
    }
}
