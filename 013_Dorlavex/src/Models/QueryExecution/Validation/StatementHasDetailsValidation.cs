using System;
using System.Linq;
using Dorlavex.Models.Master;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.QueryExecution.Validation
{
    /// <summary>
    /// Checks to ensure that statement has details when rendering a financial query which is not a legacy finance query; legacy finance queries do not contain statement
    /// </summary>
    internal class StatementHasDetailsValidation: StatementQueryValidation
    {
        public StatementHasDetailsValidation(UserDatabaseMetadata userDatabaseMetadata) : base(userDatabaseMetadata)
        {
        }

        /// <summary>
        /// Only profit-and-loss queries with a statement are checked. A statement missing from
        /// metadata is skipped here because the existence check reports it.
        /// </summary>
        public override void ApplyTo(QueryXml queryXml)
        {
            if (!queryXml.IsProfitAndLoss() || queryXml.View.FinancialStatement == null)
            {
                return;
            }

            var statement = GetMatchingStatementFromMetadata(queryXml.View.FinancialStatement);

            if (statement == null)
            {
                return;
            }

            // A null Details list counts the same as an empty one.
            if (statement.Details == null || !statement.Details.Any())
            {
                throw new Exception("This statement has no groups or calculations defined.");
            }           
        }
    }
}
