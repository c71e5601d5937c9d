/*
 * For finance queries that carry a statement, finds it in the user's metadata and throws if it is
 * missing or disabled. The lookup is by ID first and falls back to the statement's name. Queries
 * that are not finance, or have no statement, return at once.
 */
using System;
using Dorlavex.Models.Master;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.QueryExecution.Validation
{
    /// <summary>
    /// Checks to ensure that statement sent with query is available to the user.
    /// </summary>
    internal class StatementExistsAndIsEnabledValidation : StatementQueryValidation
    {
        public StatementExistsAndIsEnabledValidation(UserDatabaseMetadata userDatabaseMetadata) : base(userDatabaseMetadata)
        {
        }

        public override void ApplyTo(QueryXml queryXml)
        {
            if (!queryXml.IsFinance() || queryXml.View.FinancialStatement == null)
            {
                return;
            }

            // The base lookup never matches an ID of 0, so such statements are found by name
            // instead.
            var matchingStatement = GetMatchingStatementFromMetadata(queryXml.View.FinancialStatement);

            if (matchingStatement == null)
            {
                throw new Exception("Statement does not exist.");
            }

            if (!matchingStatement.IsEnabled)
            {
                throw new Exception("Statement is not enabled.");
            }
        }       
    }
}
