/*
 * Builds signed JWTs for a user. A shared builder sets the subject to the user's global
 * identifier, an expiry 30 minutes after the context clock's current time, the KMS-backed ES256
 * algorithm and four user and tenant claims. The two public methods encode that builder as is or
 * after adding a restrictions claim.
 */
using JWT;
using JWT.Builder;
using Dorlavex.Identity;
using Dorlavex.QueryModels;
using System;
using System.Collections.Generic;

namespace Dorlavex.Authentication.Tokens.JWT
{
    public class GenerateToken
    {
        private static readonly TimeSpan TokenExpiry = TimeSpan.FromMinutes(30);

        public GenerateToken(KMSSigningContext kmsSigningContext,
                             IGlobalIdentifierLookup globalIdentifierLookup,
                             Logger logger)
        {
            KMSSigningContext = kmsSigningContext;
            Logger = logger;
            GlobalIdentifierLookup = globalIdentifierLookup;
        }

        public KMSSigningContext KMSSigningContext { get; }

        public Logger Logger { get; }

        public IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        public string GenerateUserToken(CommonTokenData commonTokenData)
        {
            return GetBaseTokenBuilder(commonTokenData)
                   .Encode();
        }

        /// <summary>
        /// The whole restrictions dictionary becomes one claim named userRestrictions, alongside
        /// the base claims.
        /// </summary>
        public string GenerateUserWithRestrictionsToken(CommonTokenData commonTokenData, IDictionary<int, RestrictionXml> userRestrictions)
        {
            return GetBaseTokenBuilder(commonTokenData)
                   .AddClaim("userRestrictions", userRestrictions)
                   .Encode();
        }

        private JwtBuilder GetBaseTokenBuilder(CommonTokenData commonTokenData)
        {
            // KMSSigningAlgorithm.Sign ignores its key argument, so the empty secret takes no part
            // in the signature; CustomerUUID may be null and is still added as a claim.
            return new JwtBuilder()
                   .Subject(GlobalIdentifierLookup.ToGlobalId<UserId>(commonTokenData.UserID))
                   .ExpirationTime(GetTokenExpirationTimeSinceEpoch())
                   .WithAlgorithm(new KMSSigningAlgorithm(KMSSigningContext, Logger))
                   .WithSecret(string.Empty)
                   .AddClaim("isPrivilegedUser", commonTokenData.IsPrivilegedUser)
                   .AddClaim("instanceUUID", commonTokenData.InstanceUUID)
                   .AddClaim("customerUUID", commonTokenData.CustomerUUID)
                   .AddClaim("userGlobalId", commonTokenData.UserGlobalId);
        }

        /// <summary>
        /// Expiry is in seconds since the Unix epoch; for example, a clock reading of 12:00:00
        /// gives the epoch seconds of 12:30:00.
        /// </summary>
        private long GetTokenExpirationTimeSinceEpoch()
        {
            return (long)UnixEpoch.GetSecondsSince(KMSSigningContext.DateTimeProvider
                                                              .GetNow()
                                                              .Add(TokenExpiry));
        }
    }
}
