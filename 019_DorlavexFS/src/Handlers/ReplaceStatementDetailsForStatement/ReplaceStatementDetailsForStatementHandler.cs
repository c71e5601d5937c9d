/*
 * Replaces all details of a statement. The existing detail rows are deleted, and the command's
 * models are mapped to new entities, name-trimmed and attached to both the detail set and the
 * statement. Changes are made only to the tracked context; no save is called here.
 */
using System;
using System.Linq;
using AutoMapper;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Extensions;
using Shared.ContextHelpers;
using Shared.CQS;
using Shared.Extensions;
using System.Data.Entity;
using System.Collections.Generic;

namespace Dorlavex.FS.Handlers.ReplaceStatementDetailsForStatement
{
    internal class ReplaceStatementDetailsForStatementHandler
        : IUpdateOrReplaceModelCollectionHandler<ReplaceStatementDetailsForStatementCommand, Models.StatementDetail>,
            ICommandHandler<ReplaceStatementDetailsForStatementCommand>
    {


        private IMapper Mapper { get; }
        private DbSet<EFStatementDetail> StatementDetailsSet { get; }
        private DbSet<EFStatement> StatementsSet { get; }

        public ReplaceStatementDetailsForStatementHandler(
            DbSet<EFStatement> statementsSet,
            DbSet<EFStatementDetail> statementDetailsSet,
            IMapper mapper)
        {
            StatementsSet = statementsSet ?? throw new ArgumentNullException(nameof(statementsSet));
            StatementDetailsSet = statementDetailsSet ?? throw new ArgumentNullException(nameof(statementDetailsSet));
            Mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public void Handle(ReplaceStatementDetailsForStatementCommand command)
        {
            // If there are no details, that's just a validation error instead of an
            // editing error
            if (command.Models == null)
            {
                throw new ArgumentNullException("command.Models");
            }

            // Find the statement in the db

            var statement = StatementsSet.FindOrThrowNotFound(command.StatementID);

            // RemoveRange marks the old rows for deletion and Clear empties the navigation
            // collection; both run before the new rows are added, so the statement ends up with
            // only the supplied details. An empty Models list therefore leaves the statement with
            // no details.
            StatementDetailsSet.RemoveRange(statement.Details);
            statement.Details.Clear();

            if (command.Models.Any())
            {
                var statementDetails = Mapper.Map<List<EFStatementDetail>>(command.Models);
                foreach (var statementDetail in statementDetails)
                {
                    // Example: a name of "  Revenue " is stored as "Revenue", and a null name
                    // stays null.
                    statementDetail.Name = statementDetail.Name?.Trim();
                }

                // Each new entity goes into both the set and the statement's own collection.
                StatementDetailsSet.AddRange(statementDetails);
                statement.Details.AddMany(statementDetails);
            }            
        }
    }
}
