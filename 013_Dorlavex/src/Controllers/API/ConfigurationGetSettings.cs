/*
 * Immutable records that carry configuration values out of the API. The top-level record holds one
 * section per area, and its Crm and Licence sections are null when they are not passed.
 */
using System.Diagnostics.CodeAnalysis;
#nullable enable

namespace Dorlavex.Controllers.API;

[ExcludeFromCodeCoverage]
public record ConfigurationGetSettings(
    GeneralConfigurationGetSettings General,
    PasswordPolicyConfigurationGetSettings PasswordPolicy,
    SamlConfigurationGetSettings Saml,
    LdapConfigurationGetSettings Ldap,
    SmtpConfigurationGetSettings Smtp,
    CrmConfigurationGetSettings? Crm = null,
    LicenceConfigurationGetSettings? Licence = null);

/// <summary>
/// IsExternalLinksEnabled is nullable, so this section can leave it unset.
/// </summary>
[ExcludeFromCodeCoverage]
public record GeneralConfigurationGetSettings(
    string AdminEmailAddress,
    string ApplicationUrl,
    string DefaultLanguage,
    bool IsHtmlEnabledInTextWidgets,
    bool? IsExternalLinksEnabled,
    string MarketingPanelImageUrl,
    string MarketingPanelTargetUrl,
    string GeocodingApiKey,
    bool IsHealthCheckEnabled);
