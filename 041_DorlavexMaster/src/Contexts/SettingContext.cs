/*
 * Stores and reads named settings, each scoped globally, per database, per user, or per user and
 * database. Public entry points either authorise through SettingsAuthoriser or the current user's
 * permissions and then delegate to a WithoutAuth_ variant, or run with no check. Writes follow one
 * sequence: stamp ModifiedOn, validate uniqueness within the scope and any typed value, map the
 * model onto an entity, pass it through the encryption handler, then SaveChanges. Reads map
 * entities back to models. GetDatabaseValue decrypts encrypted values using the stored salt. Purge
 * removes rows without saving, leaving the commit to the caller.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.Master.Settings;
using Dorlavex.Master.Settings.TypedValues;
using Dorlavex.SharedModels;
using Shared.CQS;
using Shared.DateTimeProvider;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Security;
using Shared.Validation;

namespace Dorlavex.Master.Contexts;

public class SettingContext : EntityContext<Setting, EFSetting>, IInternalSettingContext
{
    public SettingContext(
        IMasterEntities masterEntities,
        IUserIdentifierProvider currentUserProvider,
        IBaseSettingContext baseSettingContext,
        ISettingsAuthoriser settingsAuthoriser,
        IAuthorisationRequestor authorisationRequestor,
        IDateTimeProvider dateTimeProvider,
        ICommandHandler<EFSetting> encryptSettingIfApplicable) : base(masterEntities)
    {
        MasterEntities = masterEntities;
        CurrentUserProvider = currentUserProvider;
        SettingsAuthoriser = settingsAuthoriser;
        AuthorisationRequestor = authorisationRequestor;
        DateTimeProvider = dateTimeProvider;
        EncryptSettingIfApplicable = encryptSettingIfApplicable;
        BaseSettingContext = baseSettingContext;
    }

    private IMasterEntities MasterEntities { get; }
    private ISettingsAuthoriser SettingsAuthoriser { get; }
    private IAuthorisationRequestor AuthorisationRequestor { get; }
    private IBaseSettingContext BaseSettingContext { get; }
    private IUserIdentifierProvider CurrentUserProvider { get; }
    public IDateTimeProvider DateTimeProvider { get; }
    public ICommandHandler<EFSetting> EncryptSettingIfApplicable { get; }

    #region Setting

    // User managed
    public void Create(Setting model)
    {
        // Authorisation runs before validation or any write, so an unauthorised caller changes
        // nothing.
        SettingsAuthoriser.AuthoriseUserHasSettingsProfile();
        WithoutAuth_Create(model);
    }

    // User managed
    public void CreateOrUpdate(Setting model)
    {
        SettingsAuthoriser.AuthoriseUserHasSettingsProfile();
        WithoutAuth_CreateOrUpdate(model);
    }

    /// <summary>Non-user managed setting creation without auth.</summary>
    public void WithoutAuth_Create(Setting model)
    {
        // The timestamp is set on the model first, so it is in place when the model is copied onto
        // the entity.
        model.ModifiedOn = DateTimeProvider.GetDateTimeUtcNow();
        Validate(model);
        var entity = new EFSetting();

        MapModelToEntity(model, entity);
        // Runs after mapping so the handler sees the entity's final values, and runs before the
        // entity is added and saved.
        EncryptSettingIfApplicable.Handle(entity);

        MasterEntities.EFSettings.Add(entity);

        MasterEntities.SaveChanges();

        // The entity ID is read only after SaveChanges has stored the row, so callers can read the
        // new ID from the model.
        model.ID = entity.ID;
    }

    public void WithoutAuth_CreateOrUpdate(Setting model)
    {
        // The explicit null branches make a null scope match only null columns. For example,
        // UserID null, DatabaseID 5 and Name "X" matches only the row with no user for database 5.
        // SingleOrDefault throws if several rows match.
        var existingEntity = MasterEntities.EFSettings.SingleOrDefault(setting => (model.UserID == null ? setting.UserID == null : model.UserID == setting.UserID) &&
                                                                                  (model.DatabaseID == null ? setting.DatabaseID == null : model.DatabaseID == setting.DatabaseID) &&
                                                                                  setting.Name == model.Name);

        if (existingEntity is null)
        {
            WithoutAuth_Create(model);
        }
        else
        {
            // Copying the ID lets WithoutAuth_Update load that row. It also lets Validate's s.ID
            // != model.ID test exclude the row from its own uniqueness check.
            model.ID = existingEntity.ID;
            WithoutAuth_Update(model);
        }
    }

    public IEnumerable<Setting> WithoutAuth_GetAllForUser(int userID)
    {
        var entities = MasterEntities.EFSettings.Where(s => s.UserID == userID);

        return CreateModelsFromEntities(entities);
    }

    /// <summary>
    /// Create or update a user managed database specific setting for the current user.
    /// The use may only change settings that have been flagged as user configurable.
    /// Detailed validation can be run on the setting model during this operation.
    /// </summary>
    public void CreateOrUpdateUserManagedDatabaseSetting(Setting model)
    {
        // Throws BadRequestException for names outside UserConfigurableSettings. UserID is then
        // forced to the caller, so the model's own UserID is ignored; DatabaseID is kept as
        // supplied.
        UserCanChangeSetting(model.Name);
        model.UserID = CurrentUserProvider.UserIdentifier.ID;
        WithoutAuth_CreateOrUpdate(model);
    }

    public void CreateOrUpdateUserManagedGlobalSetting(Setting model)
    {
        // Only "ExchangeRatesSyncConfig" passes, and only with the financial statements
        // permission; the model's UserID is not overridden.
        UserCanChangeGlobalSetting(model.Name);
        WithoutAuth_CreateOrUpdate(model);
    }

    /// <summary>
    /// Deletes a user managed setting that has been flagged as user configurable.
    /// Returns the name that was deleted, so the user may be notified.
    /// Returns null if setting was unable to find a setting to delete.
    /// </summary>
    public string DeleteUserManagedSettingForCurrentUser(int settingId)
    {
        var userID = CurrentUserProvider.UserIdentifier.ID;

        // The lookup goes through GetSettings, which loads every setting before filtering in memory.
        var setting = GetSettings().FirstOrDefault(setting => setting.ID == settingId);

        if (setting is null)
        {
            return null;
        }

        // A global setting has a null UserID, so it also fails this check and cannot be deleted
        // through this method.
        if (setting.UserID != userID)
        {
            throw new NotAuthorisedException();
        }

        // Ownership is checked before configurability, so another user's setting is refused even
        // when its name is configurable.
        UserCanChangeSetting(setting.Name);
        
        WithoutAuth_Delete(settingId);

        return setting.Name;
    }

    // Super user 
    public void Delete(Setting setting)
    {
        SettingsAuthoriser.AuthoriseDelete();

        // Matches on user, name and database together. No match is a no-op; more than one match
        // throws from SingleOrDefault.
        var entity = MasterEntities
            .EFSettings
            .SingleOrDefault(userSetting => userSetting.UserID == setting.UserID &&
                                            userSetting.Name == setting.Name &&
                                            userSetting.DatabaseID == setting.DatabaseID);

        if (entity != null)
        {
            MasterEntities.EFSettings.Remove(entity);
            MasterEntities.SaveChanges();
        }
    }

    // Super user 
    public void Delete(int id)
    {
        SettingsAuthoriser.AuthoriseDelete();
        WithoutAuth_Delete(id);
    }

    public void WithoutAuth_Delete(int id)
    {
        var entity = GetEntityByID(id);
        MasterEntities.EFSettings.Remove(entity);
        MasterEntities.SaveChanges();
    }

    // Super user 
    public void Delete(List<int> ids)
    {
        // Each id goes through Delete(int), which authorises and saves on its own, so successful
        // deletions stay committed. For ids [1,2,3] where 2 fails, 1 and 3 are deleted, PassCount
        // is 2, FailCount is 1, and the exception is thrown at the end.
        var exception = new BulkOperationException();
        var passCount = 0;
        var failCount = 0;

        foreach (var guid in ids)
        {
            try
            {
                Delete(guid);
                passCount++;
            }
            catch (Exception ex)
            {
                // GetEntityIdentifier labels the failure with the setting's name, or with the id
                // text when no row is found.
                exception.Add(ex, nameof(Setting), guid.ToString(), GetEntityIdentifier(guid));
                failCount++;
            }
        }

        exception.PassCount = passCount;
        exception.FailCount = failCount;

        if (exception.Reports.Any())
        {
            throw exception;
        }
    }

    // Super user auth
    public IEnumerable<Setting> GetAll()
    {
        SettingsAuthoriser.Authorise();
        var entities = MasterEntities.EFSettings;
        var models = CreateModelsFromEntities(entities);

        return models;
    }

    // Super user 
    public IEnumerable<Setting> GetSsoSettings()
    {
        SettingsAuthoriser.Authorise();
        // Setting names are compared with SystemSettings.SsoSettings case-insensitively.
        var entities = MasterEntities.EFSettings.Where(s =>
            SystemSettings.SsoSettings.Any(samlSetting => samlSetting.Equals(s.Name, StringComparison.OrdinalIgnoreCase)));

        return CreateModelsFromEntities(entities);
    }

    public PageResponse<Setting> GetAllForAdministration(
        PageRequest request,
        string search = null,
        string type = null)
    {
        SettingsAuthoriser.AuthoriseUserHasSettingsProfile();

        // Lists only global rows, meaning no user and no database, and leaves out hidden system
        // settings.
        var query = MasterEntities.EFSettings
            .Where(s => s.UserID == null && s.DatabaseID == null)
            .Where(s => !SystemSettings.HiddenSystemSettings.Any(hs => hs.Equals(s.Name, StringComparison.OrdinalIgnoreCase)));

        if (!string.IsNullOrWhiteSpace(search))
        {
            // Case-insensitive substring match; for example, "sync" finds
            // "ETL_Sync_Processing_Strategy". A type filter combines with it using AND.
            query = query.Where(e => e.Name.ToLower().Contains(search.ToLower()));
        }

        if (!string.IsNullOrWhiteSpace(type))
        {
            // An exact name match, ignoring case.
            query = query.Where(e => e.Name.ToLower() == type.ToLower());
        }

        // The total count is taken from the filtered query, so it reflects the search and type
        // filters, not the page size.
        var (entitiesPage, count) = EntityQueryFactory.GetEntityPageQueryWithTotalCount(query, request);
        var models = CreateModelsFromEntities(entitiesPage);

        return new PageResponse<Setting>(models, count);
    }

    // User managed
    public Setting? GetByID(int id)
    {
        SettingsAuthoriser.AuthoriseUserHasSettingsProfile();
        var entity = GetEntityByID(id);
        return CreateModelFromEntity(entity);
    }

    public Setting WithoutAuth_GetByNameAndUniqueValue(string name, string value)
    {
        var entities = MasterEntities
            .EFSettings
            .Where(s => s.Name == name && s.Value == value)
            .ToList();
        if (entities.Count == 0)
        {
            return null;
        }

        // The value is expected to be unique for this name, so duplicates are rejected rather than
        // one being picked.
        if (entities.Count > 1)
        {
            throw new NotValidException();
        }

        var setting = CreateModelFromEntity(entities[0]);
        return setting;
    }

    /// <summary>
    /// Method to get global settings. If you want to list needed setting names then 
    /// update GlobalSettingsNames (in SystemSettings) to include the names of settings to be included.
    /// Without passing any value(s) to names param, method will return all global setting (excluding database/user
    /// specific settings).
    /// </summary>
    public IEnumerable<Setting> GetGlobal(IEnumerable<string>? names = null)
    {
        // Authorised without a specific name. A null names argument returns every global setting;
        // an empty list returns none.
        SettingsAuthoriser.AuthoriseReadGlobal(null);
        var entities = MasterEntities
            .EFSettings
            .Where(s => s.UserID == null && s.DatabaseID == null);

        if (names != null)
        {
            entities = entities.Where(s => names.Contains(s.Name));
        }

        return CreateModelsFromEntities(entities);
    }

    public string GetGlobalValue(string name)
    {
        SettingsAuthoriser.AuthoriseReadGlobal(name);
        return WithoutAuth_GetGlobalValue(name);
    }

    public string WithoutAuth_GetGlobalValue(string name)
    {
        return BaseSettingContext.GetGlobalSettingValueOrDefault(name);
    }

    public ICollection<Setting> GetSettings()
    {
        // Materialised so the result is a concrete ICollection rather than a deferred sequence.
        var userSettings = CreateModelsFromEntities(MasterEntities.EFSettings).ToList();
        return userSettings;
    }

    public void PurgeForUser(EFUser user)
    {
        // No SaveChanges here; the removal is committed by the caller's save.
        MasterEntities.EFSettings.RemoveRange(user.Settings);
    }

    // User managed. E.g reset setting.
    public void Update(Setting model)
    {
        SettingsAuthoriser.AuthoriseUserHasSettingsProfile();
        WithoutAuth_Update(model);
    }

    public void Clone(Setting toClone, int destinationUser)
    {
        // Unlike WithoutAuth_Create, this skips authorisation, Validate, the ModifiedOn stamp and
        // the encryption handler; only UserID is replaced.
        var entity = new EFSetting();
        MapModelToEntity(toClone, entity);
        entity.UserID = destinationUser;
        MasterEntities.EFSettings.Add(entity);
        MasterEntities.SaveChanges();
    }

    #endregion

    #region Helper methods

    private static void UserCanChangeSetting(string settingName)
    {
        if (!UserSettings.UserConfigurableSettings.Contains(settingName))
        {
            throw new BadRequestException($"'{settingName}' cannot be changed by the user");
        }
    }

    private void UserCanChangeGlobalSetting(string settingName)
    {
        // The name is checked before the permission, so any other name is refused without
        // consulting the requestor.
        if (settingName != "ExchangeRatesSyncConfig")
        {
            throw new BadRequestException($"'{settingName}' cannot be changed by the user");
        }

        AuthorisationRequestor.Authorise("FinancialStatements_ManageCustomStatements");
    }

    private string GetEntityIdentifier(int id)
    {
        var tagEntity = FindEntityByID(id);
        return tagEntity is not null ? tagEntity.Name : id.ToString();
    }

    /// <summary>
    /// Update a setting
    /// </summary>
    private void WithoutAuth_Update(Setting model)
    {
        // Follows the same steps as WithoutAuth_Create but loads the existing row by model.ID
        // instead of adding a new one.
        model.ModifiedOn = DateTimeProvider.GetDateTimeUtcNow();
        Validate(model);

        var entity = GetEntityByID(model.ID);
        MapModelToEntity(model, entity);
        EncryptSettingIfApplicable.Handle(entity);

        MasterEntities.SaveChanges();
    }

    public string GetDatabaseValue(string name, int databaseID)
    {
        // Matches only rows that are database-wide with no user, comparing names
        // case-insensitively.
        var setting = MasterEntities.EFSettings
            .SingleOrDefault(s => !s.UserID.HasValue && s.DatabaseID.HasValue &&
                                  s.Name.ToLower() == name.ToLower() && s.DatabaseID == databaseID);
        if (setting is null)
        {
            return string.Empty;
        }

        if (setting.IsEncrypted)
        {
            // Encrypted values are decrypted with the row's own salt before being returned.
            return RijndaelManagedEncryption.DecryptRijndael(setting.Value, setting.Salt);
        }

        return setting.Value;
    }

    public Dictionary<string, string> GetExternalLinks()
    {
        // Global and current-user rows are loaded first, then filtered in memory on a
        // case-insensitive "link:" prefix. The key is the text after the first colon, so
        // "LINK:Help" becomes "Help". Two rows yielding the same key make ToDictionary throw.
        return MasterEntities.EFSettings.Where(s => s.UserID == null || s.UserID == CurrentUserProvider.UserIdentifier.ID)
            .ToList().Where(s => s.Name.StartsWith("link:", StringComparison.OrdinalIgnoreCase))
            .ToDictionary(s => s.Name.Substring(s.Name.IndexOf(":", StringComparison.Ordinal) + 1), s => s.Value);
    }

    private void Validate(Setting model)
    {
        var validationMessages = ValidateModel(model);

        // Uniqueness depends on scope. A user and database pair must be unique per name. A
        // user-only setting conflicts with any row of that user and name, whatever its database.
        // Anything with no user falls to the global branch. So a setting with no user for database
        // 3 named "X" conflicts with a global "X".
        if (model.UserID != null && model.DatabaseID != null)
        {
            if (MasterEntities.EFSettings.Any(s =>
                    s.ID != model.ID && s.UserID == model.UserID && s.DatabaseID == model.DatabaseID &&
                    s.Name == model.Name))
            {
                validationMessages.Add(new Message(nameof(model.Name), "NOT_UNIQUE"));
            }
        }
        else if (model.UserID != null)
        {
            if (MasterEntities.EFSettings.Any(s =>
                    s.ID != model.ID && s.UserID == model.UserID && s.Name == model.Name))
            {
                validationMessages.Add(new Message(nameof(model.Name), "NOT_UNIQUE"));
            }
        }
        else // Global
        {
            if (MasterEntities.EFSettings.Any(s =>
                    s.ID != model.ID && s.Name == model.Name && !s.UserID.HasValue))
            {
                validationMessages.Add(new Message(nameof(model.Name), "NOT_UNIQUE"));
            }
        }

        // Typed-value messages join the uniqueness messages, so a single NotValidException reports
        // them all.
        ValidateTypedValueIfApplicable(model, validationMessages);

        if (validationMessages.Any())
        {
            throw new NotValidException(new Report(nameof(Setting), model.ID.ToString(), validationMessages));
        }
    }

    private void ValidateTypedValueIfApplicable(Setting settingToSave, IList<Message> validationMessages)
    {
        if (settingToSave.Name == "ETL_Sync_Processing_Strategy")
        {
            // TapError runs only when validation fails, adding its error message against Value.
            ETLSyncProcessingStrategySetting.ValidateValue(settingToSave.Value)
                .TapError(error => validationMessages.Add(new Message(nameof(settingToSave.Value), error)));
        }
    }

    #endregion
}
