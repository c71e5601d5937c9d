/*
 * Reads one user's settings; CloneForUser copies from an AdministrableUserId source to a plain
 * UserId target.
 */
using System.Collections.Generic;
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using Dorlavex.Master.Values;

namespace Dorlavex.Master.Repositories
{
	public interface IUserSettingRepository
	{
		IEnumerable<Setting> GetAllSettingsForUser(AdministrableUserId userID);

		void CloneForUser(AdministrableUserId fromUserID, UserId toUserID);

		bool GetBooleanSettingValue(AdministrableUserId userID, string settingName);
	}
}
