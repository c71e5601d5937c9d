/*
 * Chooses the value formatter for a query. Customisable statement queries get a
 * StatementBasedFormatter built from the statement loaded through the two services for the given
 * database. All other queries get a ColumnFormatBasedFormatter.
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting
{
    using Dorlavex.FS;
    using Dorlavex.Identity;
    using Dorlavex.Query.Finance.Utilities;
    using Dorlavex.QueryModels;
    using Shared;

    public class ValueFormatterFactory
    {
        public ValueFormatterFactory(IStatementsService statementsService, IFinancialStatementService financialStatementService)
        {
            StatementsService = statementsService;
            FinancialStatementService = financialStatementService;
        }

        private IStatementsService StatementsService { get; }

        private IFinancialStatementService FinancialStatementService { get; }

        public IValueFormatter GetFormatterForQueryAndDatabase(QueryXml query, DatabaseId databaseID)
        {
            if (query.IsCustomisableStatement())
            {
                return GetStatementFormatterForQueryAndDatabase(query, databaseID);
            }

            return new ColumnFormatBasedFormatter();
        }

        /// <summary>
        /// The statement is loaded on each call, and the formatter precomputes its detail formats
        /// and level from it once in its constructor.
        /// </summary>
        private IValueFormatter GetStatementFormatterForQueryAndDatabase(QueryXml query, DatabaseId databaseID)
        {
            return new StatementBasedFormatter(query,
                StatementUtilities.GetStatement(StatementsService,
                    FinancialStatementService,
                    databaseID,
                    query));
        }
    }
}
