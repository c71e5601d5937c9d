/*
 * Exposes a GET endpoint that issues JWT tokens for the current user. GenerateTokens gathers the
 * user's ID, global ID and privilege, the cloud organisation found by subdomain, the user's
 * restrictions per database and the on-premise settings into one query for
 * GenerateTokensForUserHandler. GenerateJWTToken then maps the two resulting tokens onto the
 * response.
 */
namespace Dorlavex.Controllers.API.Authentication
{
    using System;
    using System.Web.Http;

    using Master.Contexts.Logging;
    using Master.Repositories;

    using Models;

    using Models.Master;

    using Dorlavex.Authentication.Tokens.JWT;
    using Dorlavex.Identity;

    /// <summary>
    /// Controller that exposes routes for interacting with Tokens.
    /// </summary>
    [RoutePrefix("api/auth/token/jwt")]
    public class TokenController : BaseApiController
    {
        private ISecurityLogger SecurityLogger { get; }
        private IJWTTokenSettingsRepository TokenSettingsRepository { get; }
        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        public TokenController(
            ISecurityLogger securityLogger,
            IJWTTokenSettingsRepository tokenSettingsRepository,
            IGlobalIdentifierLookup globalIdentifierLookup)
        {
            SecurityLogger = securityLogger;
            TokenSettingsRepository = tokenSettingsRepository;
            GlobalIdentifierLookup = globalIdentifierLookup;
        }

        /// <summary>
        /// Generate a JWT Token
        /// </summary>
        /// <returns>TokenResponse</returns>
        [HttpGet, Route]
        public TokenResponse GenerateJWTToken()
        {
            var tokens = GenerateTokens();

            // The restrictions token fills both Restrict and the obsolete Token property, so
            // callers reading either property get the same value.
            return new TokenResponse()
            {
#pragma warning disable CS0618 // Type or member is obsolete
                Token = tokens.RestrictionsToken,
#pragma warning restore CS0618 // Type or member is obsolete
                User = tokens.UserToken,
                Restrict = tokens.RestrictionsToken,
            };
        }

        TokensForUser GenerateTokens()
        {
            var userID = this.AppContext.Master.User.ID;

            // On premise, or when the cloud lookup returns null, the organisation UUID falls back
            // to Guid.Empty and the customer UUID to null; on premise the handler takes both from
            // the local settings instead.
            var organisation = this.AppContext.IsOnCloud ? Cloudy.GetOrganisation(this.AppContext.Subdomain) : null;
            var orgUUID = organisation?.OrganisationUUID ?? Guid.Empty;
            var customerUUID = organisation?.CustomerUUID;

            var query = new GenerateTokensForUserQuery()
            {
                UserID = userID,
                UserGlobalId = this.AppContext.Master.User.GlobalID,
                GlobalIdentifierLookup = GlobalIdentifierLookup,
                IsPrivilegedUser = this.AppContext.Master.AuthorisationRequestor.IsPrivilegedUser(),
                IsOnCloud = this.AppContext.IsOnCloud,
                OrganisationUUID = orgUUID,
                UserRestrictions = new GetDatabaseIDAndRestrictionXML(this.AppContext.Master).ReturnDatabaseIDAndRestrictionXML(UserId.From(userID)),
                OnPremSettings = TokenSettingsRepository,
                CustomerUUID = customerUUID,
                Logger = new Logger(SecurityLogger.JWT),
            };

            // The handler has no fields, so a fresh instance per request carries nothing between
            // calls.
            return new GenerateTokensForUserHandler().Handle(query);
        }
    }
}
