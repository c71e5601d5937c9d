/*
 * Reads and writes name/value settings held in the EFSettings table at three scopes: global rows
 * (no user, no database), per-user rows and per-database rows, always matching names
 * case-insensitively. Reads return the stored text, passing rows flagged encrypted through
 * RijndaelDecryptionCache, and typed helpers parse that text into bool, int, JSON lists or any
 * Convert.ChangeType target. Every write goes through the private SetSettingValue, which creates
 * the row if the lookup found none, hands it to the injected encryption command, stamps ModifiedOn
 * and saves at once. Feature flags resolve a user row ahead of the global row before falling back
 * to a caller default.
 */
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.Master.Settings;
using Shared.Cache;
using Shared.CQS;
using Shared.DateTimeProvider;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Contexts
{
    internal class BaseSettingContext : EntityContext<Setting, EFSetting>, IBaseSettingContext, ISettingValueRepository
    {
        /// <summary>
        /// The base class receives the same entities instance that is kept here, so both work
        /// against one unit of work.
        /// </summary>
        public BaseSettingContext(IMasterEntities masterEntities, ICommandHandler<EFSetting> encryptSettingIfApplicable, IDateTimeProvider dateTimeProvider, IUserIdentifierProvider currentUserProvider) : base(masterEntities)
        {
            MasterEntities = masterEntities;
            EncryptSettingIfApplicable = encryptSettingIfApplicable;
            DateTimeProvider = dateTimeProvider;
            CurrentUserProvider = currentUserProvider;
        }

        private IMasterEntities MasterEntities { get; }
        private ICommandHandler<EFSetting> EncryptSettingIfApplicable { get; }
        private IDateTimeProvider DateTimeProvider { get; }
        private IUserIdentifierProvider CurrentUserProvider { get; }

        public string GetDatabaseSettingValueOrDefault(string name, int databaseID)
        {
            // Returns the stored Value, decrypted when the row is flagged encrypted.
            // SingleOrDefault throws if two rows differ only by name casing.
            var setting = MasterEntities.EFSettings.SingleOrDefault(s => s.Name.ToLower() == name.ToLower() && s.DatabaseID == databaseID && s.UserID == null);
            if (setting == null)
            {
                return null;
            }

            return setting.IsEncrypted
                        ? RijndaelDecryptionCache.Instance().GetOrDecryptSetting(setting.Name, setting.Value, setting.Salt)
                        : setting.Value;
        }

        /// <summary>
        /// A null or empty value yields default(T); otherwise Convert.ChangeType parses it, e.g.
        /// "42" with T = int gives 42, while text it cannot convert throws instead of falling back.
        /// </summary>
        public T GetDatabaseSettingValueOrDefault<T>(string name, int databaseID)
        {
            var value = GetDatabaseSettingValueOrDefault(name, databaseID);

            if (!string.IsNullOrEmpty(value))
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }

            return default;
        }

        /// <summary>
        /// Single write path for all scopes: a null setting means no row matched, so a new row is
        /// built with the given name and scope and added before its value is set.
        /// </summary>
        private void SetSettingValue(EFSetting setting, string name, string value, int? databaseID, int? userID, bool encrypted)
        {
            if (setting == null)
            {
                setting = new EFSetting
                {
                    Name = name,
                    DatabaseID = databaseID,
                    UserID = userID,
                };

                MasterEntities.EFSettings.Add(setting);
            }

            // Value and IsEncrypted are set before Handle runs so the command sees the plain text
            // and the requested flag together.
            setting.Value = value;
            setting.IsEncrypted = encrypted;
            EncryptSettingIfApplicable.Handle(setting);

            // ModifiedOn is stamped in UTC from the injected provider, and SaveChanges commits
            // each call on its own.
            setting.ModifiedOn = DateTimeProvider.GetDateTimeUtcNow();
            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Public overload with no user: it writes database-scoped rows, or global rows when
        /// databaseID is left null.
        /// </summary>
        public void SetSettingValue(EFSetting setting, string name, string value, int? databaseID = null, bool isEncrypted = false)
        {
            SetSettingValue(setting, name, value, databaseID, null, isEncrypted);
        }

        #region Global Setting Value Methods

        /// <summary>
        /// bool.TryParse ignores case, so the "TRUE"/"FALSE" text written by SetGlobalValue_Bool
        /// reads back; a missing, blank or unparseable value such as "yes" returns defaultValue.
        /// </summary>
        public bool FindGlobalValue_Bool(string name, bool defaultValue = false)
        {
            string value = GetGlobalSettingValueOrDefault(name);
            return string.IsNullOrWhiteSpace(value) || !bool.TryParse(value, out bool boolValue)
                ? defaultValue
                : boolValue;
        }

        /// <summary>
        /// Returns null rather than zero when the row is missing, blank or not an integer, e.g.
        /// "12" gives 12 but "12a" gives null.
        /// </summary>
        public int? FindGlobalValue_Int(string name)
        {
            string value = GetGlobalSettingValueOrDefault(name);
            return string.IsNullOrWhiteSpace(value) || !int.TryParse(value, out int intValue)
                ? (int?)null
                : intValue;
        }

        /// <summary>
        /// The value is expected to be a JSON array such as "[1,2]"; a missing or blank value, or
        /// JSON that fails to deserialize, returns null rather than an empty list.
        /// </summary>
        public IList<T> FindGlobalValue_List<T>(string name)
        {
            var value = GetGlobalSettingValueOrDefault(name);
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<List<T>>(value);
            }
            catch
            {
                return null;
            }
        }

        public string GetGlobalSettingValueOrDefault(string name)
        {
            // Global rows are those with both UserID and DatabaseID null.
            var value = MasterEntities.EFSettings.SingleOrDefault(s => s.UserID == null && s.DatabaseID == null && s.Name.ToLower() == name.ToLower());
            if (value == null)
            {
                return null;
            }

            return value.IsEncrypted
                        ? RijndaelDecryptionCache.Instance().GetOrDecryptSetting(value.Name, value.Value, value.Salt)
                        : value.Value;
        }

        public T GetGlobalSettingValueOrDefault<T>(string name)
        {
            var value = GetGlobalSettingValueOrDefault(name);

            if (!string.IsNullOrEmpty(value))
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }

            return default;
        }

        /// <summary>
        /// The three typed setters turn their value into text in the form the matching
        /// FindGlobalValue_ readers parse, and store it unencrypted.
        /// </summary>
        public void SetGlobalValue_Bool(string name, bool value) { SetGlobalValue(name, value ? "TRUE" : "FALSE"); }
        public void SetGlobalValue_Int(string name, int value) { SetGlobalValue(name, value.ToString()); }
        public void SetGlobalValue_List<T>(string name, IList<T> value) { SetGlobalValue(name, Newtonsoft.Json.JsonConvert.SerializeObject(value)); }

        public void SetGlobalValue(string name, string value, bool encrypted = false)
        {
            // An existing row keeps its stored Name casing; only a new row takes the casing passed
            // in.
            var setting = MasterEntities.EFSettings.SingleOrDefault(s => s.UserID == null && s.DatabaseID == null && s.Name.ToLower() == name.ToLower());
            SetSettingValue(setting, name, value, null, null, encrypted);
        }
        #endregion

        #region Setting value methods
        public string FindUserValue(string name, int userID)
        {
            // User rows are matched only where DatabaseID is null, so database-scoped rows never
            // answer a user lookup.
            var setting = MasterEntities.EFSettings.SingleOrDefault(s => s.UserID == userID && s.DatabaseID == null && s.Name.ToLower() == name.ToLower());
            if (setting == null)
            {
                return null;
            }

            return setting.IsEncrypted
                        ? RijndaelDecryptionCache.Instance().GetOrDecryptSetting(setting.Name, setting.Value, setting.Salt)
                        : setting.Value;
        }

        public int? FindUserIDBySettingValue(string name, string settingValue)
        {
            // Matches the stored Value exactly (case-sensitive string equality) and returns null
            // when no user row has it; two users with the same value make SingleOrDefault throw.
            return MasterEntities.EFSettings.SingleOrDefault(s => s.UserID != null && s.DatabaseID == null && s.Name.ToLower() == name.ToLower() && s.Value == settingValue)?.UserID;
        }

        public void RemoveUserSetting(string name, int userID)
        {
            // Removing a setting that does not exist is a no-op rather than an error.
            var setting = MasterEntities.EFSettings.SingleOrDefault(s => s.UserID == userID && s.DatabaseID == null && s.Name.ToLower() == name.ToLower());

            if (setting == null)
            {
                return;
            }

            MasterEntities.EFSettings.Remove(setting);
            MasterEntities.SaveChanges();
        }

        public void SetUserValue(string name, int userID, string value, bool encrypted = false)
        {
            var setting = MasterEntities.EFSettings.SingleOrDefault(s => s.UserID == userID && s.DatabaseID == null && s.Name.ToLower() == name.ToLower());
            SetSettingValue(setting, name, value, null, userID, encrypted);
        }
        #endregion

        #region Feature Flag setting methods
        /// <summary>
        ///  Resolves feature flags setting on a priority hierarchy basis
        ///  1. User Value
        ///  2. Global Value
        ///  3. Default Value
        /// </summary>
        public bool FindFeatureFlagSettingForCurrentUser(string settingName, bool defaultValue = false)
        {
            // The user ID comes from the injected identifier provider at call time.
            return FindFeatureFlagSettingForUser(settingName, CurrentUserProvider.UserIdentifier.ID, defaultValue);
        }

        public bool FindFeatureFlagSettingForUser(string settingName, int userID, bool defaultValue = false)
        {
            var loweredSettingName = settingName.ToLower();

            // Ordering by UserID.HasValue descending puts the user's own row ahead of the global
            // row, so with user "false" and global "true" the result is false.
            var orderedUserValueForSetting = MasterEntities.EFSettings
                                                  .Where(s => s.Name.ToLower() == loweredSettingName
                                                           && s.DatabaseID == null
                                                           && (s.UserID == userID || s.UserID == null))
                                                  .OrderByDescending(s => s.UserID.HasValue)
                                                  .Select(s => s.Value)
                                                  .FirstOrDefault();

            // Only the absence of both rows falls back to defaultValue.
            if (orderedUserValueForSetting == null)
            {
                return defaultValue;
            }

            // A row that exists but holds non-boolean text returns false, not defaultValue.
            return bool.TryParse(orderedUserValueForSetting, out var settingValue) && settingValue;
        }
        #endregion

        #region Current User Setting Value Methods
        /// <summary>
        /// Current-user reads go through FindUserValue, so they decrypt flagged rows.
        /// </summary>
        public string GetCurrentUserSettingValueOrDefault(string name)
        {
            return FindUserValue(name, CurrentUserProvider.UserIdentifier.ID);
        }

        public T GetCurrentUserSettingValueOrDefault<T>(string name)
        {
            var value = GetCurrentUserSettingValueOrDefault(name);

            if (!string.IsNullOrEmpty(value))
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }

            return default;
        }
        #endregion
    }
}
