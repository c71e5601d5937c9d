/*
 * Command that replaces every detail of one statement with the given list.
 */
using System.Collections.Generic;
using Dorlavex.FS.Validation;

namespace Dorlavex.FS.Handlers.ReplaceStatementDetailsForStatement
{
    public class ReplaceStatementDetailsForStatementCommand : IUpdateOrReplaceModelCollectionCommand<Models.StatementDetail>
    {
        public ReplaceStatementDetailsForStatementCommand(int statementID, IEnumerable<Models.StatementDetail> details)
        {
            this.StatementID = statementID;
            this.Models = details;
        }

        /// <inheritdoc />
        public IEnumerable<ISingularModelValidatorFactory<Models.StatementDetail>>? ExternalValidatorFactories { get; }

        /// <inheritdoc />
        public IEnumerable<Models.StatementDetail> Models { get; set; }

        /// <inheritdoc />
        public int StatementID { get; set; }

    }
}
