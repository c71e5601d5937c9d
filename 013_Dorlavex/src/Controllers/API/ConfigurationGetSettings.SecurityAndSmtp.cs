using System;

namespace Dorlavex.Controllers.API;

/// <summary>
/// Represents the password policy configuration get settings
/// </summary>
/// <param name="ExpiryDurationDays">Represents the time, in days, before the password expires</param>
/// <param name="AllowedFailedLoginAttempts">The number of times a user is allowed to fail logging before getting locked out</param>
/// <param name="MinimumLength">Represents the minimum length of the password</param>
/// <param name="MinimumNumberOfUpperCaseLetters">Represents the minimum number of uppercase letters required in a password</param>
/// <param name="MinimumNumberOfNumbers">Represents the minimum number of numbers required in a password</param>
/// <param name="MinimumNumberOfSpecialCharacters">Represents the minimum number of special characters that should be in a password</param>
/// <param name="IsPasswordCannotBeUsernameEnabled">Represents whether the password CANNOT be the username</param>
/// <param name="IsPasswordChangePreventionEnabled">Determines whether users is prevented from making changes to their password</param>
public record PasswordPolicyConfigurationGetSettings(
    int ExpiryDurationDays,
    int AllowedFailedLoginAttempts,
    int MinimumLength,
    int MinimumNumberOfUpperCaseLetters,
    int MinimumNumberOfNumbers,
    int MinimumNumberOfSpecialCharacters,
    bool IsPasswordCannotBeUsernameEnabled,
    bool IsPasswordChangePreventionEnabled);

/// <summary>
/// Represents the SAML configuration get settings
/// </summary>
/// <param name="IsEnabled">Determines whether SAML authentication is enabled</param>
/// <param name="IdpName">Represents the Identity Provider (IdP) name</param>
/// <param name="IdpSsoUrl">Represents the IdP Single Sign-On (SSO) URL</param>
/// <param name="IdpEntityId">Represents the IdP Entity ID</param>
/// <param name="IdpX509Certificate">Represents the IdP public x.509 certificate</param>
/// <param name="SpEntityId">Represents the SP endpoint or metadata URL</param>
/// <param name="SpMetadataUrl">Represents the Dorlavex metadata URL</param>
/// <param name="SpAcsUrl">Represents SP Assertion Consumer Service (ACS) URL</param>
/// <param name="IsEnhancedSecurityEnabled">Determines whether enhanced security is enabled.</param>
/// <param name="IsSyncSsoUsersEnabled">Represents users should be synchronized from the SSO provider</param>
/// <param name="IsJitUserCreationEnabled">Represents whether JIT user creation is enabled</param>
/// <param name="DefaultJitUserTemplate">Represents the name of the Default JIT User Template to apply</param>
public record SamlConfigurationGetSettings(
    bool IsEnabled,
    string? IdpName,
    string? IdpSsoUrl,
    string? IdpEntityId,
    string? IdpX509Certificate,
    Uri? SpEntityId,
    string? SpMetadataUrl,
    string? SpAcsUrl,
    bool IsEnhancedSecurityEnabled,
    bool IsSyncSsoUsersEnabled,
    bool IsJitUserCreationEnabled,
    string? DefaultJitUserTemplate);

/// <summary>
/// Represents the LDAP configuration get settings payload
/// </summary>
/// <param name="Username">Represents the username of the LDAP selected in the configuration</param>
/// <param name="Group">Represents the group of the LDAP selected in the configuration</param>
/// <param name="Domain">Represents the domain of the LDAP selected in the configuration</param>
/// <param name="ConnectionString">Represents the Connection string of the LDAP selected in the configuration</param>
public record LdapConfigurationGetSettings(
    string Username,
    string Group,
    string Domain,
    string ConnectionString);

/// <summary>
/// Represents the SMTP configuration get settings payload
/// </summary>
/// <param name="Server">Host</param>
/// <param name="Port">Port</param>
/// <param name="Ssl">Use SSL</param>
/// <param name="Username">Username</param>
/// <param name="FromName">From name</param>
/// <param name="FromAddress">From address</param>
public record SmtpConfigurationGetSettings(
    string? Server,
    int? Port,
    bool Ssl,
    string? Username,
    string? FromName,
    string? FromAddress);
