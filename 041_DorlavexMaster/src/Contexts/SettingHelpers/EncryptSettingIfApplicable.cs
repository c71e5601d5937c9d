/*
 * Encrypts a setting's value before storage when the setting is flagged as encrypted or its name
 * is in the forced list, comparing names without regard to case.
 */
using System;
using Dorlavex.Master.Entities;
using Shared.CQS;
using Shared.Extensions;
using Shared.Security;

namespace Dorlavex.Master.Contexts.SettingHelpers
{
    internal class EncryptSettingIfApplicable : ICommandHandler<EFSetting>
    {
        private static readonly string[] forcedEncryptedSettings = { "SMTPPassword", "LDAPPassword", "AWSSecret", "QuerySqlUserPassword" };

        public void Handle(EFSetting setting)
        {
            if (IsSettingEncrypted(setting))
            {
                // A new GUID salt is generated on each call and stored on the setting beside the
                // value it encrypted.
                setting.Salt = Guid.NewGuid().ToString();
                setting.Value = RijndaelManagedEncryption.EncryptRijndael(setting.Value, setting.Salt);
                setting.IsEncrypted = true;
            }
        }

        private bool IsSettingEncrypted(EFSetting setting)
        {
            return setting.IsEncrypted || forcedEncryptedSettings.Contains(setting.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
