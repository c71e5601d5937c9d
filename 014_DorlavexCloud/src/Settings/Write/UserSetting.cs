/*
 * Validates a setting tied to one user and no organisation. After the base checks, the user must
 * exist, and the name must be unique, ignoring case, among that user's other settings.
 */
using Dorlavex.Cloud.Entities;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Cloud.Settings.Write
{
	internal class UserSetting : WritableSetting
	{
		public UserSetting(Models.Setting setting) : base(setting)
		{
			if (!setting.UserID.HasValue || setting.OrganisationID.HasValue)
			{
				throw new ArgumentException($"Supplied setting is not a {nameof(UserSetting)}.");
			}
		}

		public override List<Message> GetValidationMessages(IDbSet<Entities.Setting> existingSettings, IDbSet<Organisation> existingOrganisations, IDbSet<User> existingUsers)
		{
			var messages = base.GetValidationMessages(existingSettings, existingOrganisations, existingUsers);

			// A missing user ends validation here, skipping the name uniqueness check.
			if (existingUsers.Find(UserID) == null)
			{
				messages.Add(new Message(nameof(UserID), "INVALID_VALUE"));
				return messages;
			}

			var otherSettings = existingSettings.Where(IsUserSettingForSameUser).Where(existingSetting => existingSetting.ID != ID);

			if (otherSettings.Any(NameMatchesIgnoreCase))
			{
				messages.Add(new Message(nameof(Name), "NOT_UNIQUE"));
			}

			return messages;
		}

		/// <summary>
		/// Only settings with no organisation and the same UserID count as that user's settings.
		/// </summary>
		private bool IsUserSettingForSameUser(Entities.Setting otherSetting) => !otherSetting.OrganisationID.HasValue && otherSetting.UserID == UserID;
	}
}
