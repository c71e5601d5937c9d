using System;
using NLog;

namespace Dorlavex.Master.Contexts.Logging;

/// <summary>
/// Provides the logger to use for each type of security event.
/// </summary>
public interface ISecurityLogger
{
    /// <summary>
    /// Holds a separate logger for each kind of security event, so each event type can be sent to
    /// its own target.
    /// </summary>
    ISecurityTypeLogger JWT { get; }
    ISecurityTypeLogger PRIVILEGED_SIGN_IN { get; }
    ISecurityTypeLogger SAML { get; }
    ISecurityTypeLogger LOGIN { get; }
}

/// <summary>
/// Writes one kind of security event at error, warning or information level.
/// </summary>
public interface ISecurityTypeLogger
{
    void Error(string message);
    void Error(string message, Exception exception);
    void Information(string message);

    void Warning(string message);
}
