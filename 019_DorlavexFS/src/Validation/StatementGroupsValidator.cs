/*
 * Picks a row validator for a batch of statement details by the type of the statement they belong
 * to. That statement is loaded through a lazily resolved query handler.
 */
using Shared.CQS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FS.Validation
{
	public class StatementGroupsValidator : IUpdateOrReplaceModelCollectionValidator<Models.StatementDetail>
	{
		public StatementGroupsValidator(Lazy<IQueryHandler<Handlers.GetStatementByID.GetStatementByIDQuery, Models.Statement>> lazyGetStatementByIDHandler)
		{
			LazyGetStatementByIDHandler = lazyGetStatementByIDHandler ?? throw new ArgumentNullException(nameof(lazyGetStatementByIDHandler));
		}

		private Lazy<IQueryHandler<Handlers.GetStatementByID.GetStatementByIDQuery, Models.Statement>> LazyGetStatementByIDHandler { get; }

		public List<Shared.Validation.Message> ValidateAndReturnMessages(IEnumerable<Models.StatementDetail> models)
		{
			List<Shared.Validation.Message> messages = new List<Shared.Validation.Message>();

			// An empty batch returns no messages and never resolves the handler.
			if (models.Count() == 0)
				return messages;

			// The statement ID is read from the first detail only, so the whole batch is expected
			// to share one statement.
			Models.Statement statement = LazyGetStatementByIDHandler.Value.Handle(new Handlers.GetStatementByID.GetStatementByIDQuery(models.First().StatementID));

			// Statement types other than these two yield an empty list.
			switch (statement.Type)
			{
				case "Profit and Loss":
					messages = new StatementDetailsHasARevenueRowValidator().ValidateAndReturnMessages(models);
					break;

				case "Balance Sheet":
					messages = new BalanceSheetRowsValidator().ValidateAndReturnMessages(models);
					break;
			}

			return messages;
		}
	}
}
