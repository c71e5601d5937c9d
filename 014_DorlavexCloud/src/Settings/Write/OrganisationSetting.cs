/*
 * Validates a setting tied to one organisation and no user. After the base checks, the
 * organisation must exist, and the name must be unique, ignoring case, among other settings of
 * that organisation.
 */
using Dorlavex.Cloud.Entities;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Cloud.Settings.Write
{
	internal class OrganisationSetting : WritableSetting
	{
		public OrganisationSetting(Models.Setting setting) : base(setting)
		{
			if (!setting.OrganisationID.HasValue || setting.UserID.HasValue)
			{
				throw new ArgumentException($"Supplied setting is not a {nameof(OrganisationSetting)}.");
			}
		}

		public override List<Message> GetValidationMessages(IDbSet<Entities.Setting> existingSettings, IDbSet<Organisation> existingOrganisations, IDbSet<User> existingUsers)
		{
			var messages = base.GetValidationMessages(existingSettings, existingOrganisations, existingUsers);

			// Returns early when the organisation is missing, so the uniqueness query never runs
			// for an unknown ID.
			if (existingOrganisations.Find(OrganisationID) == null)
			{
				messages.Add(new Message(nameof(OrganisationID), "INVALID_VALUE"));
				return messages;
			}

			// The setting's own ID is excluded, so saving an update doesn't report its stored copy
			// as a duplicate.
			var otherSettings = existingSettings.Where(IsOrganisationSettingInSameOrg).Where(existingSetting => existingSetting.ID != ID);

			if (otherSettings.Any(NameMatchesIgnoreCase))
			{
				messages.Add(new Message(nameof(Name), "NOT_UNIQUE"));
			}

			return messages;
		}

		/// <summary>
		/// Settings that also carry a user don't count as organisation settings here.
		/// </summary>
		private bool IsOrganisationSettingInSameOrg(Entities.Setting otherSetting) => !otherSetting.UserID.HasValue && otherSetting.OrganisationID == OrganisationID;
	}
}
