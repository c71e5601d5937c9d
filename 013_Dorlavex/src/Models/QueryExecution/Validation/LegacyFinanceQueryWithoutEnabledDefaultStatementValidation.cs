/*
 * For finance queries that name no statement, finds the user's default statement of the type
 * implied by the view mode. It throws if that statement is disabled. Non-finance queries, and
 * queries carrying their own statement, return at once.
 */
using System;
using System.Linq;
using Dorlavex.Constants;
using Dorlavex.Models.Master;
using Dorlavex.Query.ExecutionHelper;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.QueryExecution.Validation
{
    /// <summary>
    /// Finance queries with a null Statement ID (Could be from the QueryBuilder or Dorlavex Advanced Search) should still not use a disabled statement
    /// </summary>
    internal class LegacyFinanceQueryWithoutEnabledDefaultStatementValidation : IValidation
    {
        public LegacyFinanceQueryWithoutEnabledDefaultStatementValidation(UserDatabaseMetadata userDatabaseMetadata)
        {
            UserDatabaseMetadata = userDatabaseMetadata ?? throw new ArgumentNullException(nameof(userDatabaseMetadata));
        }

        UserDatabaseMetadata UserDatabaseMetadata { get; }

        public void ApplyTo(QueryXml queryXml)
        {
            if (!queryXml.IsFinance() || queryXml.View.FinancialStatement != null)
            {
                return;
            }

            // The statement type comes from the view mode. SingleOrDefault throws if several
            // default statements share that type.
            var defaultStatement = UserDatabaseMetadata.Statements
                .SingleOrDefault(s => s.IsDefault && s.Type == FinancialStatements.GetStatementTypeFromFinanceMode(queryXml.View.Mode));

            if (!defaultStatement.IsEnabled)
            {
                throw new Exception("The default statement of type '" + defaultStatement.Type + "' is disabled.");
            }
        }
    }
}
