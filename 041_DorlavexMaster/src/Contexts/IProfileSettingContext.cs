/*
 * Stores ProfileSetting records per profile, with lookup by name, validation, and a per-user map
 * from setting name to boolean.
 */
using Dorlavex.Master.Models;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface IProfileSettingContext
    {
        void Create(ProfileSetting model);

        ProfileSetting FindByNameForProfile(int profileID, string name);

        IEnumerable<ProfileSetting> GetAllForProfile(int profileID);

        /// <summary>
        /// includeAggregateSettings defaults to true.
        /// </summary>
        Dictionary<string, bool> GetAllForUser(User user, bool includeAggregateSettings = true);

        void Update(ProfileSetting model);

        void Validate(ProfileSetting model);
    }
}
