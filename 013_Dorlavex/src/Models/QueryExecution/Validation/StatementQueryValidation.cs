using System;
using System.Linq;
using Dorlavex.FS.Models;
using Dorlavex.Models.Master;
using Dorlavex.Query.ExecutionHelper;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.QueryExecution.Validation
{
    /// <summary>
    /// Base class for statement validation.
    /// </summary>
    internal abstract class StatementQueryValidation : IValidation
    {
        public abstract void ApplyTo(QueryXml queryXml);

        protected StatementQueryValidation(UserDatabaseMetadata userDatabaseMetadata)
        {
            UserDatabaseMetadata = userDatabaseMetadata ?? throw new ArgumentNullException(nameof(userDatabaseMetadata));
        }

        protected UserDatabaseMetadata UserDatabaseMetadata { get; }

        /// <summary>
        /// A request ID of 0 never matches by ID, so the lookup falls back to the statement name.
        /// Either SingleOrDefault throws if more than one statement matches.
        /// </summary>
        protected StatementWithDetails GetMatchingStatementFromMetadata(FinancialStatement queryStatementRequest)
        {
            //ChartAction will send across statements which use an ID of 0, if so then we look for a statement which matches the name with 
            //the same name to look for a match
            var matchingStatementById = UserDatabaseMetadata.Statements
                .SingleOrDefault(s => s.ID == queryStatementRequest.StatementID && s.ID != 0);

            var matchingStatement = matchingStatementById ?? UserDatabaseMetadata.Statements
                    .SingleOrDefault(s => s.Name == queryStatementRequest.StatementName);

            return matchingStatement;
        }
    }
}
