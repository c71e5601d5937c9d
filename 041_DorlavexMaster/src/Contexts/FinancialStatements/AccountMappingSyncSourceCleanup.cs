/*
 * Deletes the account-mapping sync source of a database when one exists. The source context comes
 * in through the constructor, while the command carries only the database ID.
 */
using Dorlavex.Constants;
using Shared.Validation;
using Dorlavex.SharedModels;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Constants;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.CQS;

namespace Dorlavex.Master.Contexts.FinancialStatements
{
    public class AccountMappingSyncSourceCleanup : ICommandHandler<AccountMappingSyncSourceCleanupCommand>
    {
        public AccountMappingSyncSourceCleanup(ISourceContext sourceContext)
        {
            SourceContext = sourceContext;
        }

        public ISourceContext SourceContext { get; }

        public void Handle(AccountMappingSyncSourceCleanupCommand command)
        {
            var syncSourceName = AccountMappingSyncDetails.GetAccountMappingSyncSourceName(command.DatabaseID);
            // A null result means no source with that name, so cleaning up a database that never
            // had mappings, or cleaning up twice, does nothing.
            var sourceDto = SourceContext.TryGetByName(syncSourceName);
            if (sourceDto != null)
            {
                SourceContext.Delete(sourceDto.ID, false);
            }
        }
    }
    public class AccountMappingSyncSourceCleanupCommand
    {
        public int DatabaseID { get; set; }
    }
}
