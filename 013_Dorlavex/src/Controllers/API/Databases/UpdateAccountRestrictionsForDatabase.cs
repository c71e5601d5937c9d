/*
 * Stores a database's restricted account codes as one setting. The command's codes are wrapped in
 * TransactionModeAccountRestrictions, serialized to unindented XML, and saved under the
 * TransactionModeAccountRestrictions key for the command's database ID.
 */
using Dorlavex.Master.Contexts;
using Shared.CQS;

namespace Dorlavex.Controllers.API.Databases
{
    public class UpdateAccountRestrictionsForDatabase
        : ICommandHandler<UpdateAccountRestrictionsForDatabaseCommand>
    {
        public UpdateAccountRestrictionsForDatabase(
            IDatabaseSettingsContext databaseSettings)
        {
            DatabaseSettings = databaseSettings;
        }

        private IDatabaseSettingsContext DatabaseSettings { get; }

        public void Handle(UpdateAccountRestrictionsForDatabaseCommand command)
        {
            SetRestrictedCodesDatabaseSetting(
                command,
                DatabaseSettings);
        }

        private static void SetRestrictedCodesDatabaseSetting(
            UpdateAccountRestrictionsForDatabaseCommand command,
            IDatabaseSettingsContext databaseSettings)
        {
            var serializedNamedValues = new TransactionModeAccountRestrictions
            {
                AccountCodes = command.AccountCodesToBeRestricted
            }.ToString(isIndented: false);

            // The setting key is the same text as the XML root element name.
            databaseSettings.SetDatabaseValue(
                "TransactionModeAccountRestrictions",
                serializedNamedValues,
                command.DatabaseID);
        }
    }
}
