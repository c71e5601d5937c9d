/*
 * Command that holds the statements to update for one database, together with any external
 * validator factories. The params array lets callers pass no factories, which gives an empty list.
 */
using System.Collections.Generic;
using Dorlavex.FS.Models;
using Dorlavex.FS.Validation;

namespace Dorlavex.FS.Handlers.UpdateStatementsForDatabase
{
    public class UpdateStatementsForDatabaseCommand : IUpdateOrReplaceModelCollectionCommand<Statement>
    {
        public UpdateStatementsForDatabaseCommand(int databaseID, IEnumerable<Statement> statements, params ISingularModelValidatorFactory<Statement>[] externalValidators)
        {
            DatabaseID = databaseID;
            Models = statements;
            ExternalValidatorFactories = externalValidators;
        }

        public int DatabaseID { get; set; }

        /// <summary>
        /// Stored as given; UpdateJustCustomisableStatementsDecorator copies it with ToArray when
        /// it rebuilds the command.
        /// </summary>
        public IEnumerable<ISingularModelValidatorFactory<Statement>> ExternalValidatorFactories { get; set; }

        public IEnumerable<Statement> Models { get; set; }

        /// <summary>
        /// The command covers every statement of a database, so it names no single statement.
        /// </summary>
        int IUpdateOrReplaceModelCollectionCommand<Statement>.StatementID { get; set; }
    }
}
