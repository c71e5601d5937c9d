/*
 * Creates database records in the master entities. First it builds a model whose type follows the
 * finance flag and whose build-view strategy follows the organisation's cloud flag. Next it
 * validates the model, inserts the entity and saves it. It then saves again to set the name to
 * "<prefix>_<ID>", because the ID only exists after the first save. Finally it copies the ID and
 * name back to the model. The public entry points differ in which settings follow: caller-given
 * ones, the defaults with ShowNetZero matching the finance flag, or none (returning the entity
 * instead).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Dorlavex.Branding;
using Dorlavex.Identity;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Helpers.Settings;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Contexts.Validators;
using Shared.App.Session;
using Shared.EF.Extensions;
using Shared.GuidProvider;
using Shared.Models;

namespace Dorlavex.Master.Contexts.Database
{
    public class DatabaseStore : EntityContext<Models.Database, EFDatabase>, IDatabaseStore
    {
        private readonly IDatabaseSettingsContext _databaseSettings;
        private readonly IDatabaseValidator _databaseValidator;
        private readonly ILogger _logger;
        private readonly IMasterEntities _masterEntities;
        private readonly IOrganisationProvider _organisationProvider;
        private readonly ISystemSettingRepository _systemSettingRepository;
        private readonly IBrandProvider _brandProvider;
        private readonly IGuidProvider _guidProvider;

        public DatabaseStore(
            IMasterEntities masterEntities,
            IDatabaseSettingsContext databaseSettings,
            IDatabaseValidator databaseValidator,
            IOrganisationProvider organisationProvider,
            ISystemSettingRepository systemSettingRepository,
            IBrandProvider brandProvider,
            IGuidProvider guidProvider) : base(masterEntities)
        {
            _logger = LogManager.GetCurrentClassLogger();
            _masterEntities = masterEntities;
            _databaseSettings = databaseSettings;
            _databaseValidator = databaseValidator;
            _organisationProvider = organisationProvider;
            _systemSettingRepository = systemSettingRepository;
            _brandProvider = brandProvider;
            _guidProvider = guidProvider;
        }

        /// <summary>
        /// Create a Database in the DB with the current Database Schema and specified database settings
        /// </summary>
        /// <param name="newDatabaseTitle">The database title to be created</param>
        /// <param name="isFinanceDatabase">Whether the database has netzero turned on</param>
        /// <param name="settingsToCopy">Settings which might include a collection of DatabaseTables</param>
        /// <returns>A full model of the created database</returns>
        public Models.Database CreateDesignerDatabaseWithGivenSettings(string newDatabaseTitle, bool isFinanceDatabase, IEnumerable<ISetting> settingsToCopy)
        {
            // Settings are written after creation because they are keyed by the new database ID.
            var designerDatabase = CreateDatabase(newDatabaseTitle, isFinanceDatabase);

            SetDatabaseSettings(designerDatabase.ID, settingsToCopy);

            return designerDatabase;
        }

        public EFDatabase CreateNewDatabaseFromSolution(string databaseTitle, bool isFinanceDatabase)
        {
            var designerDatabase = CreateDatabase(databaseTitle, isFinanceDatabase);
            // No settings are applied on this path. The entity is read back by the ID assigned
            // during creation.
            return GetEntityByID(designerDatabase.ID);
        }

        public Models.Database CreateNewDesignerDatabase(string databaseTitle, bool isFinanceDatabase)
        {
            var designerDatabase = CreateDatabase(databaseTitle, isFinanceDatabase);

            var settingsToAdd = (DatabaseSettings.s_defaultDatabaseSettings.ToList());
            // Single throws if the defaults contain no "ShowNetZero" entry or contain more than
            // one. The stored value is "True" or "False", from bool.ToString.
            settingsToAdd.Single(dbSetting => dbSetting.Name == "ShowNetZero").Value = isFinanceDatabase.ToString();

            SetDatabaseSettings(designerDatabase.ID, settingsToAdd);

            return designerDatabase;
        }

        private Models.Database CreateDatabase(string title, bool isFinanceDatabase)
        {
            _logger.Debug("Creating database called " + title);

            var model = CreateNewDatabaseModel(title, isFinanceDatabase);

            CreateNewDatabase(model);
            return model;
        }

        private void CreateNewDatabase(Models.Database model)
        {
            // Name starts empty because the formal name depends on the ID that only exists after
            // the insert below. Status is forced to PostBuildStorage before validation.
            model.Name = string.Empty;
            model.Status = DatabaseStatus.PostBuildStorage;

             _databaseValidator.ValidateDatabaseModel(model, false);

            var entity = new EFDatabase();

            MapModelToEntity(model, entity);

            // Status is stored as the enum's name string, with Undefined mapped to
            // PostBuildStorage.
            entity.Status = model.Status == DatabaseStatus.Undefined
                ? DatabaseStatus.PostBuildStorage.ToString()
                : model.Status.ToString();

            entity.Type = model.Type.ToString();
            entity.DisplayName = model.Title;
            // The entity gets a new version 7 GUID from the injected provider.
            entity.GlobalID = _guidProvider.NewV7Guid();

            _masterEntities.EFDatabases.Add(entity);
            // This first save assigns entity.ID, which SetDatabaseNameToFormalName needs.
            _masterEntities.SaveChanges();

            SetDatabaseNameToFormalName(entity.ID);
            // The entity is reloaded so that it reflects the name just written through a
            // separately fetched entity, before Name is copied back to the model.
            _masterEntities.ReloadEntity(entity);

            model.ID = entity.ID;
            model.Name = entity.Name;
        }



        private Models.Database CreateNewDatabaseModel(string databaseTitle, bool isFinanceDatabase)
        {
            // The strategy is stored by its Name: ALLOW_MATERIALISATION for cloud organisations
            // and NO_ACTION for the rest.
            return new Models.Database
            {
                Title = databaseTitle,
                Type = isFinanceDatabase ? DatabaseType.Finance : DatabaseType.Default,
                BuildViewsStrategy = _organisationProvider.Organisation.IsCloud ? BuildViewsStrategy.ALLOW_MATERIALISATION.Name : BuildViewsStrategy.NO_ACTION.Name
            };
        }

        /// <summary>
        /// Returns the organisation's subdomain if it has one, otherwise the database prefix system setting,
        /// otherwise the brand's default cube prefix.
        /// </summary>
        private string GetDatabasePrefix()
        {
            var subdomain = _organisationProvider.Organisation.Subdomain;

            // Subdomain is an optional value, so GetValueOrThrow is called only after HasValue has
            // been checked.
            if (subdomain.HasValue)
            {
                return subdomain.GetValueOrThrow();
            }

            var systemSettingPrefix = _systemSettingRepository.DatabasePrefix;

            // A null, empty or whitespace-only setting falls through to the brand's default
            // prefix.
            if (!string.IsNullOrWhiteSpace(systemSettingPrefix))
            {
                return systemSettingPrefix;
            }

            return _brandProvider.GetBrand().Core.DefaultCubePrefix;
        }

        private string GetFormalDatabaseName(EFDatabase databaseEntity)
        {
            var prefix = GetDatabasePrefix();

            // For example, prefix "abc" and ID 42 give "abc_42".
            return $"{prefix}_{databaseEntity.ID}";
        }

        private void SetDatabaseNameToFormalName(int databaseID)
        {
            var dbEntity = GetEntityByID(databaseID);
            dbEntity.Name = GetFormalDatabaseName(dbEntity);
            _masterEntities.SaveChanges();
        }

        private void SetDatabaseSettings(int newDatabaseID, IEnumerable<ISetting> settingsToSet)
        {
            foreach (var setting in settingsToSet)
            {
                // Each setting is written on its own call for the new database ID, in enumeration
                // order.
                _databaseSettings.SetDatabaseValue(setting.Name, setting.Value, newDatabaseID);
            }
        }
    }
}
