using System;
using Dorlavex.Identity;
using Dorlavex.Master.Security;
using Dorlavex.SharedModels;

namespace Dorlavex.Master.App;

/// <summary>
/// Summary of  the current session for use in Epoch.
/// </summary>
public interface ISessionSummary
{
    /// <summary>
    /// Organisation for the current session.
    /// </summary>
    IOrganisation Organisation { get; }

    /// <summary>
    /// Authorisation requestor for the current session.
    /// </summary>
    IAuthorisationRequestor AuthorisationRequestor { get; }

    /// <summary>
    /// Current user
    /// </summary>
    Principal? Principal { get; }

    /// <summary>
    /// Optional attribution.
    /// </summary>
    string Attribution { get; }
}

/// <summary>
/// Summary service for the current session.
/// </summary>
public interface ISessionSummaryProvider
{
    /// <summary>
    /// Gets the session summary for a given session id.
    /// </summary>
    ISessionSummary GetForSessionId(Guid sessionId);
}
