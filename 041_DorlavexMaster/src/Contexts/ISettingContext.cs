/*
 * Setting persistence at global, database and user-managed scope. It covers create,
 * create-or-update, update and deletes by entity, ID or ID list, plus lookups and a paged
 * administration listing with optional search and type filters. Methods prefixed WithoutAuth_ take
 * the same inputs as their counterparts.
 */
using Dorlavex.Master.Models;
using Shared.Helpers;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface ISettingContext
    {
        void Create(Setting model);
        void CreateOrUpdate(Setting model);
        void CreateOrUpdateUserManagedDatabaseSetting(Setting model);
        void CreateOrUpdateUserManagedGlobalSetting(Setting model);

        void Delete(Setting setting);
        void Delete(int id);
        void Delete(List<int> ids);

        /// <summary>
        /// Unlike the other deletes, this returns a string.
        /// </summary>
        string DeleteUserManagedSettingForCurrentUser(int settingId);


        IEnumerable<Setting> GetAll();

        PageResponse<Setting> GetAllForAdministration(PageRequest request, string search = null, string type = null);

        IEnumerable<Setting> GetSsoSettings();

        Setting GetByID(int id);
        /// <summary>
        /// Looks up a setting by name within one database ID and returns its value as a string.
        /// </summary>
        string GetDatabaseValue(string name, int databaseID);

        /// <summary>
        /// Returns a map from string keys to string values.
        /// </summary>
        Dictionary<string, string> GetExternalLinks();

        IEnumerable<Setting> GetGlobal(IEnumerable<string> names = null);

        string GetGlobalValue(string name);

        ICollection<Setting> GetSettings();

        void Update(Setting model);

        void WithoutAuth_CreateOrUpdate(Setting model);

        void WithoutAuth_Delete(int id);
    }
}
