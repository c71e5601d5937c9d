/*
 * Stops a balance sheet update from renaming or deleting the Equity group. The validator loads the
 * stored statement and its current details through the two injected query handlers. It diffs the
 * stored details against the incoming ones and returns a message if Equity was a stored group
 * among the renamed or deleted names. Empty input and statements of any other type return no
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FS.Handlers.GetDetailsByStatementID;
using Dorlavex.FS.Handlers.GetStatementByID;
using Dorlavex.FS.Models;
using Dorlavex.FS.StatementStructure.AccountMappingUpdates;
using Shared.CQS;
using Shared.Validation;

namespace Dorlavex.FS.Validation
{
    internal class EntityHasBeenDeletedOrRenamedValidator : IUpdateOrReplaceModelCollectionValidator<StatementDetail>
    {
        public IQueryHandler<GetStatementByIDQuery, Statement> GetStatementByIDHandler { get; }
        private IQueryHandler<GetDetailsByStatementIDQuery, IEnumerable<StatementDetail>> GetDetailsByStatementIDHandler { get; }

        public readonly string Equity = "Equity";

        public EntityHasBeenDeletedOrRenamedValidator(IQueryHandler<GetStatementByIDQuery, Statement> getStatementByIDHandler, IQueryHandler<GetDetailsByStatementIDQuery, IEnumerable<StatementDetail>> getDetailsByStatementIDHandler)
        {
            // Both handlers are required, so a null handler fails at construction rather than
            // during validation.
            GetStatementByIDHandler = getStatementByIDHandler ?? throw new ArgumentNullException(nameof(getStatementByIDHandler));
            GetDetailsByStatementIDHandler = getDetailsByStatementIDHandler ?? throw new ArgumentNullException(nameof(getDetailsByStatementIDHandler));
        }

        public List<Message> ValidateAndReturnMessages(IEnumerable<StatementDetail> models)
        {
            var returnMessages = new List<Message>();
            if (!models.Any()) return returnMessages;

            // The first detail's StatementID stands for the whole batch, so every incoming detail
            // is expected to belong to that statement.
            var statement = GetStatementByIDHandler.Handle(new GetStatementByIDQuery(models.First().StatementID));

            if (statement.Type != "Balance Sheet")
                return returnMessages;

            var originalDetails = GetDetailsByStatementIDHandler.Handle(new GetDetailsByStatementIDQuery(models.First().StatementID));

            var (originalRowNames, updatedRowNames) = GetDifferences(originalDetails, models);

            // Example: renaming group Equity to Net Assets puts Equity among the renamed From
            // names. Because the stored details hold a group named Equity, the message is added.
            // If the stored Equity row is not a group, nothing is reported.
            if (originalRowNames.Union(updatedRowNames).Contains(Equity) && originalDetails.Any(d => d.Name == Equity && d.IsGroup))
            {
                returnMessages.Add(new Message("EQUITY_CANNOT_BE_RENAMED_OR_DELETED"));
            }

            return returnMessages;
        }

        private (IEnumerable<string> originalRowNames, IEnumerable<string> updatedRowNames) GetDifferences(IEnumerable<StatementDetail> originalDetails, IEnumerable<StatementDetail> updatedDetails)
        {
            var groupDiff = new GetStatementDetailDifferencesHandler().Handle(new GetStatementDetailDifferencesQuery
            {
                OldDetails = originalDetails,
                NewDetails = updatedDetails
            });

            // The first element holds the From names of renamed groups and the second holds the
            // deleted group names. The caller uses them only together, through Union.
            return (groupDiff.RenamedGroups.Select(groupName => groupName
                        .From), groupDiff
                    .DeletedGroups);
        }
    }
}
