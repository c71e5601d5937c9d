/*
 * Inputs for SetCalculatedRowDetails: the processed row whose flags are set, the data row whose
 * columns are matched against detail names, the query, metadata for dimension parents, and the
 * statement details and flags.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Models.ProcessedQueryResult;
using Dorlavex.QueryModels;
using System.Data;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements
{
    internal class SetCalculatedRowDetailsCommand
    {
        public DatabaseMetadata DatabaseMetadata { get; set; }
        public QueryXml QueryXml { get; set; }
        public IRow Row { get; set; }
        public DataRow DataRow { get; set; }
        public StandardQueryResultToTableResultConverterQuery.FinancialStatementDependencies FsDependencies { get; set; }
    }
}
