/*
 * Stops a statement that reuses an existing top-level dimension from having its groups changed. It
 * does this by comparing the group names in an update with those already stored for the statement.
 */
using Dorlavex.FS.Handlers.GetDetailsByStatementID;
using Dorlavex.FS.Handlers.GetStatementByID;
using Shared.CQS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FS.Validation
{
	internal class UseExistingTLDStatementDetailsValidator : IUpdateOrReplaceModelCollectionValidator<Models.StatementDetail>
	{
		public UseExistingTLDStatementDetailsValidator(IQueryHandler<GetStatementByIDQuery, Models.Statement> getStatementByIDHandler, IQueryHandler<GetDetailsByStatementIDQuery, IEnumerable<Models.StatementDetail>> getDetailsByStatementIDHandler)
		{
			GetStatementByIDHandler = getStatementByIDHandler ?? throw new ArgumentNullException(nameof(getStatementByIDHandler));
			GetDetailsByStatementIDHandler = getDetailsByStatementIDHandler ?? throw new ArgumentNullException(nameof(getDetailsByStatementIDHandler));
		}

		private IQueryHandler<GetDetailsByStatementIDQuery, IEnumerable<Models.StatementDetail>> GetDetailsByStatementIDHandler { get; }
		private IQueryHandler<GetStatementByIDQuery, Models.Statement> GetStatementByIDHandler { get; }

		public List<Shared.Validation.Message> ValidateAndReturnMessages(IEnumerable<Models.StatementDetail> models)
		{
			var messages = new List<Shared.Validation.Message>();

			var hasGroups = models.Any(detail => detail.IsGroup);

			// Without any group rows in the update, the check is skipped and no query runs.
			if (!hasGroups)
			{
				return messages;
			}

			// The statement ID comes from the first detail, so all details should belong to one
			// statement.
			var statement = GetStatementByIDHandler.Handle(new GetStatementByIDQuery(models.First().StatementID));

			// Default statements and statements with their own top-level dimension may change
			// their groups freely.
			if (!statement.UsesExistingTLD || statement.IsDefault)
			{
				return messages;
			}

			// Both name lists are sorted, so order is ignored but counts and exact names are not.
			// Stored {A, B} passes against {B, A}, but fails against {A, C} or {A, B, B}.
			var existing = GetDetailsByStatementIDHandler.Handle(new GetDetailsByStatementIDQuery(models.First().StatementID)).Where(detail => detail.IsGroup).Select(detail => detail.Name).OrderBy(name => name);
			var updated = models.Where(detail => detail.IsGroup).Select(detail => detail.Name).OrderBy(name => name);

			if (!existing.SequenceEqual(updated))
				messages.Add(new Shared.Validation.Message("GROUPS_CANNOT_BE_MODIFIED_FOR_A_STATEMENT_THAT_USES_AN_EXISTING_TOP_LEVEL_DIMENSION"));


			return messages;
		}
	}
}
