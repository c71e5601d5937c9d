/*
 * Rejects a statement collection update when it leaves the database without an enabled statement.
 */
using System.Collections.Generic;
using System.Linq;
using Shared.Validation;

namespace Dorlavex.FS.Validation
{
	internal class UpdateStatementCollectionValidator : IUpdateOrReplaceModelCollectionValidator<Models.Statement>
	{
		public List<Message> ValidateAndReturnMessages(IEnumerable<Models.Statement> models)
		{
			var messages = new List<Message>();

			if (NoLongerHaveAtLeastOneEnabledStatementForDatabase(models))
			{
				messages.Add(new Message("AT_LEAST_ONE_ENABLED_STATEMENT_IS_REQUIRED"));
			}

			return messages;
		}

		private bool NoLongerHaveAtLeastOneEnabledStatementForDatabase(IEnumerable<Models.Statement> models)
		{
			// An empty collection also counts as having no enabled statement, so it produces the
			// message too.
			if (models.Any())
			{
				return models.All(s => !s.IsEnabled);
			}
			return true;
		}




	}
}
