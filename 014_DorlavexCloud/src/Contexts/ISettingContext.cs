using System.Collections.Generic;
using Dorlavex.Cloud.Models;
using Dorlavex.Cloud.Settings.Read;
using Shared.ContextHelpers;
using Shared.Helpers;

namespace Dorlavex.Cloud.Contexts
{
    /// <summary>
    /// Combines setting CRUD with typed properties over the global settings named in
    /// SystemSettings.
    /// </summary>
    public interface ISettingContext : ICloudGlobalSettingValueProvider, IEntityTypeContext<Setting, Entities.Setting>
    {
        /// <summary>
        /// Create the provided setting entry.
        /// </summary>
        void Create(Setting model);

        /// <summary>
        /// Delete the setting with the provided id.
        /// </summary>
        void Delete(int id);

        /// <summary>
        /// Get all the settings.
        /// </summary>
        IEnumerable<Setting> GetAll();

        /// <summary>
        /// Get all the settings paged..
        /// </summary>
        PageResponse<Setting> GetAll(PageRequest request);

        /// <summary>
        /// Get all the settings assigned to the provided organisation id.
        /// </summary>
        IEnumerable<Setting> GetAllForOrganisation(int organisationID);

        /// <summary>
        /// Get all the settings assigned to the provided user id.
        /// </summary>
        IEnumerable<Setting> GetAllForUser(int userID);

        /// <summary>
        /// Get the setting with the provided id.
        /// </summary>
        Setting GetByID(int id);

        /// <summary>
        /// Get the setting with the provided name.
        /// </summary>
        /// <exception cref="NoDataFoundException"></exception>
        Setting GetByName(string name);

        /// <summary>
        /// Update the setting with the provided new values.
        /// </summary>
        void Update(Setting model);

        /// <summary>
        /// Retrieves groups of settings from both core and cloud related to a new Organisation that an admin can configure prior to Create.
        /// Values are pre-populated with the defaults, or when something is mandatory.
        /// Typically, the UI will show these as a set of tabs.
        /// </summary>
        IEnumerable<Setting> GetDefaultSettings();

        /// <summary>
        /// Each property corresponds to one SystemSettings name, e.g. Application_URL to
        /// ApplicationUrl.
        /// </summary>
        string Application_URL { get; set; }

        string ApplicationCore_URL { get; set; }

        string Organisation_Sql_Prefix { get; set; }

        /// <summary>
        /// This is the only read-only property, and it is typed as DorlavexUrlSetting rather than
        /// string.
        /// </summary>
        DorlavexUrlSetting Dorlavex_URL { get; }

        string Rebates_Url_Template { get; set; }

        string Sync_Files_Location { get; set; }

        string Temp_Files_Location { get; set; }

        string Modify_Settings_Password { get; set; }

        string Trial_Database { get; set; }

        string Trial_Email_URL { get; set; }

        int Trial_Length { get; set; }

        int Trial_Licence_Count { get; set; }

        string Trial_Region { get; set; }

        string Trial_Splash_URL { get; set; }

        string Trial_SQL_Server { get; set; }

        string URL_Template { get; set; }

        bool SAML_Enabled { get; set; }

        string SAML_Name { get; set; }

        string SAML_EntityID { get; set; }

        string SAML_Certificate { get; set; }

        string SAML_Url { get; set; }
    }
}
