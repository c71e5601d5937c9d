using Dorlavex.Constants;
using Dorlavex.Sync.Enums;
using Shared.Validation;
using Dorlavex.Master.Models.ETL;
using Dorlavex.Master.Contexts.ConnExportData.Exceptions;
using Dorlavex.SharedModels;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Constants;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.CQS;
using Dorlavex.Master.Contexts.ExportDatas.Exceptions;
using Dorlavex.Sync.Script;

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
