/*
 * Gathers everything GenerateTokensForUserHandler needs: user identity and privilege, the cloud
 * flag with organisation and customer UUIDs, on-premise JWT settings, per-database restrictions
 * keyed by database ID, a logger and the global identifier lookup.
 */
namespace Dorlavex.Controllers.API.Authentication;

using System;
using System.Collections.Generic;
using System.Web;
using Dorlavex.Authentication.Tokens.JWT;
using Dorlavex.Identity;
using Dorlavex.Master.Repositories;
using Dorlavex.QueryModels;
using Shared.CQS;

public class GenerateTokensForUserQuery : IQuery<TokensForUser>
{
    /// <summary>
    /// Null when there is no customer; on premise it is ignored, and the customer UUID comes from
    /// the local settings instead.
    /// </summary>
    public Guid? CustomerUUID { get; set; }
    public bool IsOnCloud { get; set; }
    public bool IsPrivilegedUser { get; set; }
    public Logger Logger { get; set; }
    public IJWTTokenSettingsRepository OnPremSettings { get; set; }
    public Guid OrganisationUUID { get; set; }
    public int UserID { get; set; }
    public Guid UserGlobalId { get; set; }
    public IDictionary<int, RestrictionXml> UserRestrictions { get; set; }
    public IGlobalIdentifierLookup GlobalIdentifierLookup { get; set; }
}
