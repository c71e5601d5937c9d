/*
 * Converts user settings between the API model and the master Setting model field by field. Each
 * direction has a single-item overload and a sequence overload that calls it for every element.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models;
using Dorlavex.Models.API;

namespace Dorlavex.Models.Mappers
{
    public static class ApiUserSettingMapper
    {
        public static Setting MapToSetting(ApiUserSetting apiUserSetting)
        {
            return new Setting
            {
                DatabaseID = apiUserSetting.DatabaseID,
                ID = apiUserSetting.ID,
                ModifiedOn = apiUserSetting.ModifiedOn,
                Name = apiUserSetting.Name,
                UserID = apiUserSetting.UserID,
                Value = apiUserSetting.Value
            };
        }

        public static IEnumerable<Setting> MapToSetting(IEnumerable<ApiUserSetting> apiUserSettings)
        {
            // The sequence is mapped lazily: nothing is converted until the caller enumerates it,
            // and each enumeration converts the items again.
            return apiUserSettings.Select(setting => MapToSetting(setting));

        }

        /// <summary>
        /// A null UserID on the master setting becomes 0 in the API model; the other fields are
        /// copied as they are.
        /// </summary>
        public static ApiUserSetting MapToApiUserSetting(Setting setting)
        {
            return new ApiUserSetting
            {
                Value = setting.Value,
                DatabaseID = setting.DatabaseID,
                ID = setting.ID,
                ModifiedOn = setting.ModifiedOn,
                Name = setting.Name,
                UserID = setting.UserID ?? 0
            };
        }

        /// <summary>
        /// Lazy like the reverse overload, so each enumeration of the result creates new
        /// ApiUserSetting objects.
        /// </summary>
        public static IEnumerable<ApiUserSetting> MapToApiUserSetting(IEnumerable<Setting> settings)
        {
            return settings.Select(apiUserSetting => MapToApiUserSetting(apiUserSetting));
        }
    }
}
