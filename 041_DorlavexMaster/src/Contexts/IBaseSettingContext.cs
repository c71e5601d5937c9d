/*
 * A setting store built on ISettingValueRepository, covering global, per-user and feature flag
 * values with typed bool, int and list accessors.
 */
using System.Collections.Generic;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Settings;

namespace Dorlavex.Master.Contexts
{
    public interface IBaseSettingContext : ISettingValueRepository
    {
        /// <summary>
        /// Feature flag reads take a default, false unless given, and may be scoped to the current
        /// user or to a given user ID.
        /// </summary>
        bool FindFeatureFlagSettingForCurrentUser(string settingName, bool defaultValue = false);
        bool FindFeatureFlagSettingForUser(string settingName, int userID, bool defaultValue = false);
        bool FindGlobalValue_Bool(string name, bool defaultValue = false);
        /// <summary>
        /// The int read has no default parameter and returns an int?, so a missing value comes back
        /// as null.
        /// </summary>
        int? FindGlobalValue_Int(string name);
        IList<T> FindGlobalValue_List<T>(string name);
        string FindUserValue(string name, int userID);
        int? FindUserIDBySettingValue(string name, string value);
        void RemoveUserSetting(string name, int userID);
        /// <summary>
        /// Writes take an encrypted flag that is off by default.
        /// </summary>
        void SetUserValue(string name, int userID, string value, bool encrypted = false);
        void SetGlobalValue(string name, string value, bool encrypted = false);
        void SetGlobalValue_Bool(string name, bool value);
        void SetGlobalValue_Int(string name, int value);
        void SetGlobalValue_List<T>(string name, IList<T> value);
        /// <summary>
        /// databaseID is optional and null by default, and isEncrypted defaults to false.
        /// </summary>
        void SetSettingValue(EFSetting setting, string name, string value, int? databaseID = null, bool isEncrypted = false);
    }
}
