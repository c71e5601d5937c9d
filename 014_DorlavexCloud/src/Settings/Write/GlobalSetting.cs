/*
 * Validates a setting with neither an organisation nor a user. After the base attribute checks,
 * its name must be unique, ignoring case, among all other global settings. A name carrying the
 * Default_ prefix, matched in any case, is also limited in length after that prefix.
 */
using Dorlavex.Cloud.Entities;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Cloud.Settings.Write
{
	internal class GlobalSetting : WritableSetting
	{
		public GlobalSetting(Models.Setting setting) : base(setting)
		{
			// Rejects a model linked to an organisation or a user, so every instance is truly
			// global.
			if (setting.OrganisationID.HasValue || setting.UserID.HasValue)
			{
				throw new ArgumentException($"Supplied setting is not a {nameof(GlobalSetting)}.");
			}
		}

		private const int MAX_DORLAVEX_SETTING_NAME_LENGTH = 50;
		private const string DEFAULT_DORLAVEX_SETTING_PREFIX = @"Default_";

		public bool IsDefaultDorlavexSetting => Name?.StartsWith(DEFAULT_DORLAVEX_SETTING_PREFIX, StringComparison.OrdinalIgnoreCase) ?? false;

		public override List<Message> GetValidationMessages(IDbSet<Entities.Setting> existingSettings, IDbSet<Organisation> existingOrganisations, IDbSet<User> existingUsers)
		{
			var messages = base.GetValidationMessages(existingSettings, existingOrganisations, existingUsers);

			// The setting's own ID is excluded, so updating a stored setting doesn't clash with
			// itself.
			var otherSettings = existingSettings.Where(IsGlobalSetting).Where(existingSetting => existingSetting.ID != ID);

			if (otherSettings.Any(NameMatchesIgnoreCase))
			{
				messages.Add(new Message(nameof(Name), "NOT_UNIQUE"));
			}

			// Only the part after the prefix is measured: Default_ followed by 50 characters
			// passes, while 51 fails.
			if (IsDefaultDorlavexSetting && Name.Substring(DEFAULT_DORLAVEX_SETTING_PREFIX.Length).Length > MAX_DORLAVEX_SETTING_NAME_LENGTH)
			{
				messages.Add(new Message(nameof(Name), "INVALID_VALUE"));
			}

			return messages;
		}

		private bool IsGlobalSetting(Entities.Setting otherSetting) => !otherSetting.UserID.HasValue && !otherSetting.OrganisationID.HasValue;
	}
}
