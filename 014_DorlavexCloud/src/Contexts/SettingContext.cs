/*
 * Manages the settings table. Rows with neither a user ID nor an organisation ID are global
 * settings, and the others belong to one user or one organisation. Create, Update and Delete check
 * the "Administration_Settings" permission, validate, save and write an audit entry. The
 * global-setting properties go through FindGlobalValue and SetGlobalValue instead, which look rows
 * up by name ignoring case and write no audit entry. Validation combines the setting's own rules
 * with a PEM certificate check for the SAMLCertificate setting.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Cloud.Entities;
using Dorlavex.Cloud.Models;
using Shared.ContextHelpers;
using Shared.Exceptions;
using System.Linq;
using System.Text;
using Dorlavex.Cloud.Models.Users;
using Dorlavex.Cloud.Settings.Read;
using Dorlavex.Cloud.Settings.Write;
using Shared.Helpers;
using Shared.Logging;
using Shared.Security.Signing;
using Shared.Validation;

namespace Dorlavex.Cloud.Contexts
{
    public class SettingContext : EntityContext<Models.Setting, Entities.Setting>, ISettingContext, ICloudGlobalSettingValueProvider
    {
        private ICloudAuthorisationRequestor CloudAuthorisationRequestor { get; }
        private ILogContext LogContext { get; }
        private ICloudEntities CloudEntities { get;  }

        /// <summary>
        /// The same ICloudEntities instance goes to the base class and is kept here for direct
        /// access to the Settings, Organisations and Users sets.
        /// </summary>
        public SettingContext(ICloudEntities cloudEntities, ICloudAuthorisationRequestor authorisationRequestor, ILogContext logContext) : base(cloudEntities)
        {
            CloudAuthorisationRequestor = authorisationRequestor;
            LogContext = logContext;
            CloudEntities = cloudEntities;
        }

        /// <summary>
        /// All four Authorise methods test the same permission, so read access and write access
        /// cannot be granted apart.
        /// </summary>
        private void AuthoriseCreate()
        {
            if (!CloudAuthorisationRequestor.IsAuthorised("Administration_Settings"))
                throw new NotAuthorisedException();
        }
        private void AuthoriseDelete()
        {
            if (!CloudAuthorisationRequestor.IsAuthorised("Administration_Settings"))
                throw new NotAuthorisedException();
        }
        private void AuthoriseRead()
        {
            if (!CloudAuthorisationRequestor.IsAuthorised("Administration_Settings"))
                throw new NotAuthorisedException();
        }
        private void AuthoriseWrite()
        {
            if (!CloudAuthorisationRequestor.IsAuthorised("Administration_Settings"))
                throw new NotAuthorisedException();
        }

        public void Create(Models.Setting model)
        {
            AuthoriseCreate();
            Validate(model);

            var entity = new Entities.Setting();
            MapModelToEntity(model, entity);
            CloudEntities.Settings.Add(entity);
            CloudEntities.SaveChanges();
            model.ID = entity.ID;

            CreateAuditLog("Created", model);
        }

        public void Delete(int id)
        {
            AuthoriseDelete();

            var entity = GetEntityByID(id);
            CloudEntities.Settings.Remove(entity);
            CloudEntities.SaveChanges();

            // The deleted entity is turned back into a model so that its name and value appear in
            // the audit entry.
            CreateAuditLog("Deleted", CreateModelFromEntity(entity));
        }

        public IEnumerable<Models.Setting> GetAll()
        {
            var request = new PageRequest { };
            return GetAll(request).Results;
        }

        public PageResponse<Models.Setting> GetAll(PageRequest request)
        {
            // The paged and per-owner reads use ThrowIfUnauthorised with the same permission name
            // that the Authorise methods pass to IsAuthorised.
            CloudAuthorisationRequestor.ThrowIfUnauthorised("Administration_Settings");

            var count = 0;
            var records = Query(out count, request: request).ToList();

            return new PageResponse<Models.Setting>(CreateModelsFromEntities(records), count);
        }

        public IEnumerable<Models.Setting> GetAllForOrganisation(int organisationID)
        {
            CloudAuthorisationRequestor.ThrowIfUnauthorised("Administration_Settings");

            // HasValue is tested first because global and user rows have a null organisation ID.
            var query = CloudEntities.Settings.Where(s => s.OrganisationID.HasValue && s.OrganisationID.Value == organisationID);

            return CreateModelsFromEntities(query);
        }

        public IEnumerable<Models.Setting> GetAllForUser(int userID)
        {
            CloudAuthorisationRequestor.ThrowIfUnauthorised("Administration_Settings");

            var query = CloudEntities.Settings.Where(s => s.UserID.HasValue && s.UserID.Value == userID);

            return CreateModelsFromEntities(query);
        }

        public Models.Setting GetByID(int id)
        {
            AuthoriseRead();
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public Models.Setting GetByName(string name)
        {
            AuthoriseRead();
            var entity = GetEntityByName(name);
            return CreateModelFromEntity(entity);
        }

        public void Update(Models.Setting model)
        {
            AuthoriseWrite();

            Validate(model);
            var entity = GetEntityByID(model.ID);
            MapModelToEntity(model, entity);
            CloudEntities.SaveChanges();

            CreateAuditLog("Updated", model);
        }

        /// <summary>
        /// GetDefaultSettings checks no permission. Only global rows are fetched from the store.
        /// The "Default_" prefix test runs in memory after ToList, where
        /// StringComparison.OrdinalIgnoreCase applies, so "default_Theme" and "DEFAULT_Theme" both
        /// match.
        /// </summary>
        public IEnumerable<Models.Setting> GetDefaultSettings()
        {
            var defaultsEntities = CloudEntities.Settings
                .Where(s => !s.UserID.HasValue && !s.OrganisationID.HasValue)
                .ToList()
                .Where(s => s.Name.StartsWith("Default_", StringComparison.OrdinalIgnoreCase));

            return CreateModelsFromEntities(defaultsEntities);
        }

        /// <summary>
        /// This is the value-provider entry point and checks no permission. It returns null when no
        /// global row has this name.
        /// </summary>
        public string GetSettingValueOrDefault(string name) => FindGlobalValue(name);

        #region Shortcuts

        // all these shortcuts are just for internal use

        internal string FindGlobalValue(string name)
        {
            // Only rows with no user and no organisation match, and names are compared
            // lower-cased. SingleOrDefault throws if two global rows differ only by case.
            return CloudEntities.Settings.SingleOrDefault(s => !s.UserID.HasValue && !s.OrganisationID.HasValue && s.Name.ToLower() == name.ToLower())?.Value;
        }

        internal void SetGlobalValue(string name, string value)
        {
            // SetGlobalValue creates the global row when it is missing and updates it otherwise.
            // It skips authorisation, validation and audit logging.
            var entity = CloudEntities.Settings.SingleOrDefault(s => !s.UserID.HasValue && !s.OrganisationID.HasValue && s.Name.ToLower() == name.ToLower());
            if (entity == null)
            {
                // A new row keeps the name exactly as passed; later lookups ignore case.
                entity = new Entities.Setting() { Name = name };
                CloudEntities.Settings.Add(entity);
            }
            entity.Value = value;
            CloudEntities.SaveChanges();
        }

        private bool FindGlobalValue_Bool(string name)
        {
            var value = FindGlobalValue(name);
            // For example, "true" and "True" give true, while null, "", "yes" and "1" give false,
            // because TryParse fails on those or the value is blank.
            return !string.IsNullOrWhiteSpace(value) && bool.TryParse(value, out var b) && b;
        }

        private void SetGlobalValue_Bool(string name, bool value)
        {
            // The value is stored as "True" or "False", which FindGlobalValue_Bool parses back.
            SetGlobalValue(name, value ? bool.TrueString : bool.FalseString);
        }

        private void CreateAuditLog(string type, Models.Setting model)
        {
            var auditLogEntry = new StringBuilder();

            auditLogEntry.AppendLine("Setting " + type + ":");
            auditLogEntry.AppendLine($"ID: {model.ID}");
            auditLogEntry.AppendLine("Name: " + model.Name);
            // The settings password is a secret, so its value is not written to the audit log.
            auditLogEntry.AppendLine("Value: " + (string.Equals(model.Name, "ModifySettingsPassword", StringComparison.OrdinalIgnoreCase) ? "[not recorded]" : model.Value));

            LogContext.WriteAuditLog(auditLogEntry.ToString(), "SETTING", null);
        }

        /// <summary>
        /// Only global rows can be found by name. User and organisation settings with the same name
        /// are ignored, and a missing global row throws NotFoundException.
        /// </summary>
        private Entities.Setting GetEntityByName(string name)
        {
            var entity = CloudEntities.Settings.SingleOrDefault(s => !s.UserID.HasValue && !s.OrganisationID.HasValue && s.Name.ToLower() == name.ToLower());
            if (entity == null) throw new NotFoundException(typeof(Models.Setting));
            return entity;
        }

        #endregion

        #region Global settings

        /// <summary>
        /// Each property read or write queries the store again, and nothing is cached. A setter on
        /// a missing name creates the row through SetGlobalValue.
        /// </summary>
        public string Application_URL
        {
            get { return FindGlobalValue("ApplicationUrl"); }
            set { SetGlobalValue("ApplicationUrl", value); }
        }

        public string ApplicationCore_URL
        {
            get { return FindGlobalValue("ApplicationCoreUrl"); }
            set { SetGlobalValue("ApplicationCoreUrl", value); }
        }

        public string Organisation_Sql_Prefix
        {
            get { return FindGlobalValue("OrganisationSqlPrefix"); }
            set { SetGlobalValue("OrganisationSqlPrefix", value); }
        }

        /// <summary>
        /// A new DorlavexUrlSetting is built on every read and is given this context.
        /// </summary>
        public DorlavexUrlSetting Dorlavex_URL => new DorlavexUrlSetting(this);

        public string Rebates_Url_Template
        {
            get { return FindGlobalValue("RebatesURL"); }
            set { SetGlobalValue("RebatesURL", value); }
        }

        public string Sync_Files_Location
        {
            get { return FindGlobalValue("SyncFilesLocation"); }
            set { SetGlobalValue("SyncFilesLocation", value); }
        }

        public string Temp_Files_Location
        {
            get { return FindGlobalValue("TempFilesLocation"); }
            set { SetGlobalValue("TempFilesLocation", value); }
        }

        public string Modify_Settings_Password
        {
            get { return FindGlobalValue("ModifySettingsPassword"); }
            // This goes through SetGlobalValue, so no audit entry is written for it here.
            set { SetGlobalValue("ModifySettingsPassword", value); }
        }

        public string Trial_Database
        {
            get { return FindGlobalValue("TrialDatabase"); }
            set { SetGlobalValue("TrialDatabase", value); }
        }

        public string Trial_Email_URL
        {
            get { return FindGlobalValue("TrialEmailURL"); }
            set { SetGlobalValue("TrialEmailURL", value); }
        }

        public int Trial_Length
        {
            get
            {
                // A missing or blank value gives 0. TryParse also sets length to 0 when parsing
                // fails, so "abc" gives 0 and "30" gives 30.
                var length = 0;
                string value = FindGlobalValue("TrialLength");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    int.TryParse(value, out length);
                }
                return length;
            }
            set { SetGlobalValue("TrialLength", value.ToString()); }
        }

        public int Trial_Licence_Count
        {
            get
            {
                // This follows the same rule as Trial_Length: a missing, blank or non-numeric
                // value gives 0.
                var count = 0;
                string value = FindGlobalValue("TrialLicenceCount");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    int.TryParse(value, out count);
                }
                return count;
            }
            set { SetGlobalValue("TrialLicenceCount", value.ToString()); }
        }

        public string Trial_Region
        {
            get { return FindGlobalValue("TrialRegion"); }
            set { SetGlobalValue("TrialRegion", value); }
        }

        public string Trial_Splash_URL
        {
            get { return FindGlobalValue("TrialSplashURL"); }
            set { SetGlobalValue("TrialSplashURL", value); }
        }

        public string Trial_SQL_Server
        {
            get { return FindGlobalValue("TrialSQLServer"); }
            set { SetGlobalValue("TrialSQLServer", value); }
        }

        public string URL_Template
        {
            get { return FindGlobalValue("URL"); }
            set { SetGlobalValue("URL", value); }
        }

        public bool SAML_Enabled
        {
            // A missing row or a value that is not a boolean reads as disabled.
            get { return FindGlobalValue_Bool("SAMLEnabled"); }
            set { SetGlobalValue_Bool("SAMLEnabled", value); }
        }

        public string SAML_Name
        {
            get { return FindGlobalValue("SAMLName"); }
            set { SetGlobalValue("SAMLName", value); }
        }

        public string SAML_EntityID
        {
            get { return FindGlobalValue("SAMLEntityID"); }
            set { SetGlobalValue("SAMLEntityID", value); }
        }

        public string SAML_Certificate
        {
            get { return FindGlobalValue("SAMLCertificate"); }
            set { SetGlobalValue("SAMLCertificate", value); }
        }

        public string SAML_Url
        {
            get { return FindGlobalValue("SAMLSignInURL"); }
            set { SetGlobalValue("SAMLSignInURL", value); }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Create and Update pass Models.Setting here, so that model can be used as a
        /// WritableSetting.
        /// </summary>
        private void Validate(WritableSetting setting)
        {
            // The Settings, Organisations and Users sets are passed in so the setting's own rules
            // can check them against stored data.
            var messages = setting.GetValidationMessages(CloudEntities.Settings, CloudEntities.Organisations, CloudEntities.Users);

            ValidateSAMLCertificateIfRequired(setting, messages);

            if (messages.Any())
                throw new NotValidException(new Report(nameof(Models.Setting), setting.ID.ToString(), messages));
        }

        private void ValidateSAMLCertificateIfRequired(WritableSetting setting, IList<Message> messages)
        {
            var isSAMLCertificate = string.Equals(setting.Name, "SAMLCertificate", StringComparison.OrdinalIgnoreCase);
            // The && short-circuits, so the PEM parse runs only when the name is SAMLCertificate
            // in any case. Other settings never construct a certificate.
            var certificateIsInValid = isSAMLCertificate && !new PEMEncodedX509Cert(setting.Value).IsValid;

            // A certificate that fails to parse adds INVALID_VALUE against Value, next to any
            // messages already collected, and Validate then throws them together.
            if (certificateIsInValid)
                messages.Add(new Message(nameof(setting.Value), "INVALID_VALUE"));
        }

        #endregion
    }
}
