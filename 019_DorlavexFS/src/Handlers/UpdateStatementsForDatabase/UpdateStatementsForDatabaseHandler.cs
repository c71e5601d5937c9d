/*
 * Applies the IsEnabled flag of each incoming statement to the stored statement with the same ID,
 * and copies no other field. The database ID must be non-zero, but the lookup itself uses the
 * statement ID alone. Changes wait for the context to be saved.
 */
using System;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;
using Shared.CQS;
using Shared.ContextHelpers;

namespace Dorlavex.FS.Handlers.UpdateStatementsForDatabase
{
    internal class UpdateStatementsForDatabaseHandler :
        IUpdateOrReplaceModelCollectionHandler<UpdateStatementsForDatabaseCommand, Statement>,
        ICommandHandler<UpdateStatementsForDatabaseCommand>
    {
        public UpdateStatementsForDatabaseHandler(DbSet<EFStatement> statementsSet, IMapper mapper)
        {
            StatementsSet = statementsSet ?? throw new ArgumentNullException(nameof(statementsSet));
            Mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        private IMapper Mapper { get; }

        private DbSet<EFStatement> StatementsSet { get; }

        public void Handle(UpdateStatementsForDatabaseCommand command)
        {
            if (command.Models == null)
            {
                throw new ArgumentNullException(paramName: "command.Models");
            }

            // A zero database ID is reported with ArgumentNullException, the same type used for a
            // null collection.
            if (command.DatabaseID == 0)
            {
                throw new ArgumentNullException(paramName: "command.DatabaseID");
            }

            // Select is lazy, so each lookup runs inside the loop; if one lookup throws, the
            // statements before it in the sequence are already changed on their tracked entities.
            var foundAndUpdatedStatements = command.Models.Select(model => (
                model,
                databaseStatement: StatementsSet.FindOrThrowNotFound<EFStatement, Statement>(model.ID)));

            foreach (var (model, databaseStatement) in foundAndUpdatedStatements)
            {
                databaseStatement.IsEnabled = model.IsEnabled;
            }
        }
    }
}
