/*
 * Reads and writes settings that apply to a whole database, meaning EFSetting rows whose UserID is
 * null. The public getters call DatabaseAuthoriser.AuthoriseReadByID and then hand off to the
 * WithoutAuth_ lookup, which returns a model or null. The OrNone variants turn that null into
 * Maybe.None. Writes find the current row by a lowercased name match and pass it, possibly null,
 * to BaseSettingContext.SetSettingValue.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Entities;
using System.Data.Entity;
using System.Linq;
using Models = Dorlavex.Master.Models;
using Entities = Dorlavex.Master.Entities;

namespace Dorlavex.Master.Contexts
{
    public class DatabaseSettingsContext : EntityContext<Models.Setting, Entities.EFSetting>, IDatabaseSettingsContext
    {
        #region Dependencies

        private IDatabaseAuthoriser DatabaseAuthoriser { get; }
        private Entities.IMasterEntities MasterEntities { get; }
        private IBaseSettingContext BaseSettingContext { get; }

        #endregion

        #region Constructor

        public DatabaseSettingsContext(
            IDatabaseAuthoriser databaseAuthoriser,
            Entities.IMasterEntities masterEntities,
            IBaseSettingContext baseSettingContext)
            : base(masterEntities)
        {
            DatabaseAuthoriser = databaseAuthoriser;
            MasterEntities = masterEntities;
            BaseSettingContext = baseSettingContext;
        }

        #endregion

        #region IEntityContext Methods

        public Models.Setting GetByDatabaseAndName(int databaseID, string settingName)
        {
            // The authorisation call comes before any query of the settings table.
            DatabaseAuthoriser.AuthoriseReadByID(databaseID);
            return WithoutAuth_GetByDatabaseAndName(databaseID, settingName);
        }

        public Maybe<Models.Setting> GetByDatabaseAndNameOrNone(int databaseID, string settingName)
        {
            DatabaseAuthoriser.AuthoriseReadByID(databaseID);
            var setting = WithoutAuth_GetByDatabaseAndName(databaseID, settingName);
            // A missing setting becomes an explicit None here. A found one converts implicitly, on
            // return, to a Maybe holding it.
            if (setting == null)
            {
                return Maybe<Models.Setting>.None;
            }
            return setting;
        }

        /// <summary>
        /// Skips authorisation, so callers must have checked access already. SingleOrDefault throws
        /// if more than one database-wide setting shares the database and name.
        /// </summary>
        public Models.Setting WithoutAuth_GetByDatabaseAndName(int databaseID, string settingName)
        {
            var setting = MasterEntities.EFSettings.SingleOrDefault(
                s => s.UserID == null && s.DatabaseID == databaseID && s.Name == settingName);
            return setting == null ? null : CreateModelFromEntity(setting);
        }

        public Maybe<Models.Setting> WithoutAuth_GetByDatabaseAndNameOrNone(int databaseID, string settingName)
        {
            // Relies on the implicit conversion from Models.Setting to Maybe, which in
            // CSharpFunctionalExtensions gives None when the lookup returns null.
            return WithoutAuth_GetByDatabaseAndName(databaseID, settingName);
        }
        
        public void SetDatabaseValue(string name, string value, int databaseID)
        {
            // Both sides are lowercased, so a stored name 'Theme' matches 'theme'. SingleOrDefault
            // throws when two database-wide rows match and gives null when none does.
            EFSetting setting = MasterEntities.EFSettings.SingleOrDefault(s => s.UserID == null && s.DatabaseID == databaseID && s.Name.ToLower() == name.ToLower());

            // setting is null here when no row exists. It is passed on with name, value and
            // databaseID, so BaseSettingContext receives both the found row and the raw inputs.
            BaseSettingContext.SetSettingValue(setting, name, value, databaseID, false);
        }

        #endregion
    }
}
