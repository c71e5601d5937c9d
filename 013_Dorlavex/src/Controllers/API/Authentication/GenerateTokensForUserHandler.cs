/*
 * Produces a user token and a restrictions token for one user. Handle first resolves the signing
 * settings and the instance and customer UUIDs through GetTokenGenerationParameters. It then
 * builds a KMS signing context from the cloud flag, the logger and those settings, and feeds one
 * shared CommonTokenData into both GenerateToken calls. Only the restrictions token also receives
 * the user's per-database restrictions.
 */
namespace Dorlavex.Controllers.API.Authentication;

using Dorlavex.Authentication.Tokens.JWT;
using Shared.CQS;

public class GenerateTokensForUserHandler : IQueryHandler<GenerateTokensForUserQuery, TokensForUser>
{
	public TokensForUser Handle(GenerateTokensForUserQuery query)
	{
		var tokenParams = new GetTokenGenerationParameters()
			.Handle(new GetTokenGenerationParametersQuery()
			{
				IsOnCloud = query.IsOnCloud,
				LocalSettings = query.OnPremSettings,
				OrganisationUUID = query.OrganisationUUID,
				CustomerUUID = query.CustomerUUID,
			});

		var signingContext = new KMSSigningContextFactory().CreateContext(
			query.IsOnCloud,
			query.Logger,
			tokenParams.Settings
		);

		var tokenGenerator = new GenerateToken(
			signingContext,
			query.GlobalIdentifierLookup,
			query.Logger
		);

		var tokenData = new CommonTokenData()
		{
			UserID = query.UserID,
			UserGlobalId = query.UserGlobalId,
			IsPrivilegedUser = query.IsPrivilegedUser,
			InstanceUUID = tokenParams.UUID,
			CustomerUUID = tokenParams.CustomerUUID,
		};

		return new TokensForUser()
		{
			UserToken = tokenGenerator.GenerateUserToken(tokenData),
			RestrictionsToken = tokenGenerator.GenerateUserWithRestrictionsToken(tokenData, query.UserRestrictions)
		};
	}
}
