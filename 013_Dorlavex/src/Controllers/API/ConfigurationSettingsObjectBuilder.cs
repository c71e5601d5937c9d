/*
 * Assembles a ConfigurationGetSettings snapshot from values in the system setting repository, the
 * SAML service provider and the licence setting context. Build calls one private builder per
 * section, and each builder copies source properties into its record. The two flags passed to
 * Build decide which parts get filled. Super users get the external links flag and the CRM and
 * licence sections. Other callers get CRM only when hasCrm is true and never get licence data. The
 * three sources are injected once and only read, so the builder keeps no state of its own between
 * calls.
 */
using System.Diagnostics.CodeAnalysis;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Repositories;
using Shared.Web.Security;
#nullable enable

namespace Dorlavex.Controllers.API;

[ExcludeFromCodeCoverage]
internal class ConfigurationSettingsObjectBuilder
{
    /// <summary>
    /// Source for every section except licence; each builder reads its properties at call time, so
    /// values reflect the repository at the moment Build runs.
    /// </summary>
    private ISystemSettingRepository SystemSettingRepository { get; }
    /// <summary>
    /// Supplies the service-provider side of the SAML section (entity ID, metadata URL and ACS
    /// URL), which is read here rather than from the repository.
    /// </summary>
    private ISamlServiceProvider SamlServiceProvider { get; }
    private ILicenceSettingContext LicenceSettingContext { get; }

    /// <summary>
    /// The three dependencies are stored without null checks, so a null argument only surfaces when
    /// a builder first dereferences it.
    /// </summary>
    internal ConfigurationSettingsObjectBuilder(
        ISystemSettingRepository systemSettingRepository,
        ISamlServiceProvider samlServiceProvider,
        ILicenceSettingContext licenceSettingContext)
    {
        SystemSettingRepository = systemSettingRepository;
        SamlServiceProvider = samlServiceProvider;
        LicenceSettingContext = licenceSettingContext;
    }

    /// <summary>
    /// Fills every section except the optional ones. Example: isSuperUser false with hasCrm true
    /// gives a CRM section, a null licence section and a null external links flag. With both flags
    /// false, all three are null.
    /// </summary>
    internal ConfigurationGetSettings Build(bool isSuperUser, bool hasCrm)
    {
        // Each builder only reads, so the order of these calls does not affect the result.
        var generalSettings = BuildGeneralSettings(isSuperUser);
        var samlSettings = BuildSamlSettings();
        var passwordPolicySettings = BuildPasswordPolicySettings();
        var ldapSettings = BuildLdapSettings();
        var smtpSettings = BuildSmtpSettings();
        var crmSettings = BuildCrmSettings(isSuperUser, hasCrm);
        var licenceSettings = BuildLicenceSettings(isSuperUser);

        // Arguments are positional and must follow the record's order: password policy comes
        // before SAML here even though SAML is built first.
        return new ConfigurationGetSettings(
            generalSettings,
            passwordPolicySettings,
            samlSettings,
            ldapSettings,
            smtpSettings,
            crmSettings,
            licenceSettings);
    }

    private GeneralConfigurationGetSettings BuildGeneralSettings(bool isSuperUser)
    {
        var adminEmailAddress = SystemSettingRepository.AdminEmailAddress;
        var applicationUrl = SystemSettingRepository.Application_Url;
        var defaultLanguage = SystemSettingRepository.Default_Language;
        var isHtmlEnabledInTextWidgets = SystemSettingRepository.Text_Widgets_Enable_Html;
        // Only super users receive the external links flag; for everyone else the value is null
        // rather than false.
        bool? isExternalLinksEnabled = isSuperUser ? SystemSettingRepository.External_Links : null;
        var marketingPanelImageUrl = SystemSettingRepository.Marketing_Panel_Image_URL;
        var marketingPanelTargetUrl = SystemSettingRepository.Marketing_Panel_Target_URL;
        var geocodingApiKey = SystemSettingRepository.GoogleMapsGeocodingAPIKey;
        var isHealthCheckEnabled = SystemSettingRepository.Send_Health_Check;

        return new GeneralConfigurationGetSettings(
            adminEmailAddress,
            applicationUrl,
            defaultLanguage,
            isHtmlEnabledInTextWidgets,
            isExternalLinksEnabled,
            marketingPanelImageUrl,
            marketingPanelTargetUrl,
            geocodingApiKey,
            isHealthCheckEnabled);
    }

    /// <summary>
    /// Combines identity-provider values held in the repository with service-provider values from
    /// SamlServiceProvider, passed in the record's positional order.
    /// </summary>
    private SamlConfigurationGetSettings BuildSamlSettings()
    {
        var enabled = SystemSettingRepository.SAML_Enabled;
        var idpDisplayName = SystemSettingRepository.SAML_IDP_Display_Name;
        var idpServiceUrl = SystemSettingRepository.SAML_IDP_Single_Sign_On_Service_Url;
        var idpEntityId = SystemSettingRepository.SAML_IDP_Entity_ID;
        var idpCertificate = SystemSettingRepository.SAML_IDP_X509_Certificate;
        var spEntityId = SamlServiceProvider.EntityID;
        var spMetaDataUrl = SamlServiceProvider.MetadataUrl;
        var spAcsUrl = SamlServiceProvider.AcsUrl;
        var enhancedSamlSecurity = SystemSettingRepository.Enhanced_Saml_Security;
        var syncSSOUsersEnabled = SystemSettingRepository.SyncSSOUsersEnabled;
        var jitUsersEnabled = SystemSettingRepository.JITUsersEnabled;
        var defaultUserTemplate = SystemSettingRepository.DefaultUserTemplate;

        return new SamlConfigurationGetSettings(
            enabled,
            idpDisplayName,
            idpServiceUrl,
            idpEntityId,
            idpCertificate,
            spEntityId,
            spMetaDataUrl,
            spAcsUrl,
            enhancedSamlSecurity,
            syncSSOUsersEnabled,
            jitUsersEnabled,
            defaultUserTemplate);
    }

    /// <summary>
    /// Copies the password rules unchanged; nothing is validated or defaulted here, so whatever
    /// values are stored pass straight through.
    /// </summary>
    private PasswordPolicyConfigurationGetSettings BuildPasswordPolicySettings()
    {
        var passwordAutomaticExpiry = SystemSettingRepository.PasswordAutomaticExpiry;
        var allowedFailedLoginAttempts = SystemSettingRepository.AllowedFailedLoginAttempts;
        var passwordMinimumLength = SystemSettingRepository.PasswordMinimumLength;
        var passwordMinimumNumberOfUpperCaseLetters = SystemSettingRepository.PasswordMinimumNumberOfUpperCaseLetters;
        var passwordMinimumNumberOfNumbers = SystemSettingRepository.PasswordMinimumNumberOfNumbers;
        var passwordMinimumNumberOfSpecialCharacters = SystemSettingRepository.PasswordMinimumNumberOfSpecialCharacters;
        var passwordCannotBeUserName = SystemSettingRepository.PasswordCannotBeUserName;
        var passwordChangePrevention = SystemSettingRepository.PasswordChangePrevention;

        return new PasswordPolicyConfigurationGetSettings(
            passwordAutomaticExpiry,
            allowedFailedLoginAttempts,
            passwordMinimumLength,
            passwordMinimumNumberOfUpperCaseLetters,
            passwordMinimumNumberOfNumbers,
            passwordMinimumNumberOfSpecialCharacters,
            passwordCannotBeUserName,
            passwordChangePrevention);
    }

    /// <summary>
    /// Copies the four LDAP values as stored, with the connection string returned unchanged.
    /// </summary>
    private LdapConfigurationGetSettings BuildLdapSettings()
    {
        var ldapUsername = SystemSettingRepository.LDAP_Username;
        var ldapGroup = SystemSettingRepository.LDAP_Group;
        var domain = SystemSettingRepository.Domain;
        var connectionString = SystemSettingRepository.LDAP_Connection_String;

        return new LdapConfigurationGetSettings(ldapUsername, ldapGroup, domain, connectionString);
    }

    private SmtpConfigurationGetSettings BuildSmtpSettings()
    {
        var smtpServer = SystemSettingRepository.SMTP_Server;
        var smtpPort = SystemSettingRepository.SMTP_Port;
        var smtpSsl = SystemSettingRepository.SMTP_SSL;
        var username = SystemSettingRepository.SMTP_Username;
        var fromName = SystemSettingRepository.SMTP_From_Name;
        var fromAddress = SystemSettingRepository.SMTP_From_Address;

        return new SmtpConfigurationGetSettings(smtpServer, smtpPort, smtpSsl, username, fromName, fromAddress);
    }

    /// <summary>
    /// Returns the section when the caller is a super user or hasCrm is true, and null only when
    /// both are false. A super user therefore sees CRM URLs even when hasCrm is false.
    /// </summary>
    private CrmConfigurationGetSettings? BuildCrmSettings(bool isSuperUser, bool hasCrm)
    {
        if (!isSuperUser && !hasCrm)
        {
            return null;
        }
        var accountUrl = SystemSettingRepository.CRM_Account_Url;
        var dashboardUrl = SystemSettingRepository.CRM_Dashboard_Url;
        return new CrmConfigurationGetSettings(accountUrl, dashboardUrl);
    }

    /// <summary>
    /// Licence data comes from the licence setting context, not the repository, and only super
    /// users receive it; everyone else gets null.
    /// </summary>
    private LicenceConfigurationGetSettings? BuildLicenceSettings(bool isSuperUser)
    {
        if (!isSuperUser)
        {
            return null;
        }

        var name = LicenceSettingContext.Licence_Name;
        var key = LicenceSettingContext.Licence_Key;
        var standardLicenceCount = LicenceSettingContext.Licence_Count;
        var viewerLicenceCount = LicenceSettingContext.Licence_Viewer_Count;
        var crmLicenceCount = LicenceSettingContext.Licence_CRM_Count;
        var rebatesLicenceCount = LicenceSettingContext.Licence_Rebates_Count;
        var budgetingAndForecasting = LicenceSettingContext.Licence_Budgeting_And_Forecasting;
        var financialStatements = LicenceSettingContext.Licence_Financial_Statements;

        return new LicenceConfigurationGetSettings(
            name,
            key,
            standardLicenceCount,
            viewerLicenceCount,
            crmLicenceCount,
            rebatesLicenceCount,
            financialStatements,
            budgetingAndForecasting);
    }
}
