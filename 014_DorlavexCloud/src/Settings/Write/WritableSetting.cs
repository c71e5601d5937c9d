/*
 * Wraps a setting model and picks the validating subclass from the links it carries. No link gives
 * GlobalSetting, an organisation only gives OrganisationSetting, a user only gives UserSetting,
 * and both throw NotValidException. Callers get an instance through Create or the implicit
 * conversion from the model, then call GetValidationMessages. The overrides add scope checks to
 * the attribute-based messages this base returns.
 */
using Dorlavex.Cloud.Entities;
using Shared.Exceptions;
using Shared.Validation;
using System.Collections.Generic;
using System.Data.Entity;

namespace Dorlavex.Cloud.Settings.Write
{
	internal abstract class WritableSetting
	{
		public int ID => SettingModel.ID;
		public string Name => SettingModel.Name;
		public int? OrganisationID => SettingModel.OrganisationID;
		public int? UserID => SettingModel.UserID;
		public string Value => SettingModel.Value;

		private Dorlavex.Cloud.Models.Setting SettingModel { get; }

		public static WritableSetting Create(Dorlavex.Cloud.Models.Setting settingModel)
		{
			if (!settingModel.OrganisationID.HasValue && !settingModel.UserID.HasValue) return new GlobalSetting(settingModel);
			if (settingModel.OrganisationID.HasValue && !settingModel.UserID.HasValue) return new OrganisationSetting(settingModel);
			if (!settingModel.OrganisationID.HasValue && settingModel.UserID.HasValue) return new UserSetting(settingModel);
			throw new NotValidException(message: @"A setting cannot be linked to both an Organisation and a User.");
		}

		protected WritableSetting(Dorlavex.Cloud.Models.Setting settingModel) => SettingModel = settingModel;

		public static implicit operator WritableSetting(Models.Setting setting) => Create(setting);

		public virtual List<Message> GetValidationMessages(IDbSet<Entities.Setting> existingSettings, IDbSet<Organisation> existingOrganisations, IDbSet<User> existingUsers)
		{
			return ValidationUtilities.GetValidationMessages(SettingModel);
		}

		/// <summary>
		/// A null, empty or whitespace Name never matches, so the uniqueness check can't flag it;
		/// otherwise both names are lowercased invariantly, so "Theme" matches "THEME".
		/// </summary>
		protected bool NameMatchesIgnoreCase(Entities.Setting otherSetting) => !string.IsNullOrWhiteSpace(Name) && otherSetting.Name.ToLowerInvariant() == Name.ToLowerInvariant();
	}
}
