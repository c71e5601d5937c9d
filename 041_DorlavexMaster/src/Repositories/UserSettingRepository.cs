using System.Linq;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Models;
using Dorlavex.Master.Values;
using CSharpFunctionalExtensions;
using Dorlavex.Identity;
using Shared.Exceptions;
using Dorlavex.Master.Models.Project;
using System.Collections.Generic;

namespace Dorlavex.Master.Repositories
{
	/// <summary>
	/// Reads a user's settings and copies the cloneable ones to another user.
	/// </summary>
	public class UserSettingRepository : IUserSettingRepository
	{
		private IInternalSettingContext SettingContext { get; }
		internal UserSettingRepository(IInternalSettingContext settingContext)
		{
			SettingContext = settingContext;
		}

		/// <summary>
		/// Gets all the current settings.
		/// </summary>
		public IEnumerable<Setting> GetAllSettingsForUser(AdministrableUserId userID)
		{
			// Reads without an authorisation check. The AdministrableUserId parameter type is what
			// stands for the caller's permission.
			return SettingContext.WithoutAuth_GetAllForUser(userID.Value);
		}

		/// <summary>
		/// Clone the list of settings that currently exists for a user to another user.
		/// </summary>
		/// <param name="fromUserID">The ID of the original user.</param>
		/// <param name="toUserID">The ID of the user to copy the settings to.</param>
		public void CloneForUser(AdministrableUserId fromUserID, UserId toUserID)
		{
			var settings = GetAllSettingsForUser(fromUserID);
			// Only settings whose names appear in CloneableUserSettings are copied, matched
			// without regard to case. All other settings stay with the source user.
			var advancedSettings = settings.Where(us => MasterConstants.CloneableUserSettings.Settings.Any(s => s.Equals(us.Name, System.StringComparison.OrdinalIgnoreCase)));
			foreach (var setting in advancedSettings)
			{
				SettingContext.Clone(setting, toUserID.Value);
			}
		}

		/// <summary>
		/// Gets the setting value as a boolean.
		/// </summary>
		/// <param name="userID">The user the setting refers to.</param>
		/// <param name="settingName">The setting name.</param>
		/// <returns>True if the setting value is 'true'.  false otherwise..</returns>
		public bool GetBooleanSettingValue(AdministrableUserId userID, string settingName)
		{
			var settingValue = GetSettingForUser(userID, settingName);
			// The value matches any casing of "true". A missing setting, or any other value, gives
			// false.
			return settingValue.Map(s => s.ToLower() == "true").GetValueOrDefault(false);
		}

		private Maybe<string> GetSettingForUser(AdministrableUserId userID, string settingName)
		{
			// The name is matched without regard to case. SingleOrDefault throws if two settings
			// differ only by case. A setting whose stored value is null counts as absent.
			var setting = GetAllSettingsForUser(userID).SingleOrDefault(c => c.Name.ToLower() == settingName.ToLower())?.Value;
			if(setting == null)
			{
				return Maybe.None;
			}
			return Maybe.From(setting);
		}
	}
}
