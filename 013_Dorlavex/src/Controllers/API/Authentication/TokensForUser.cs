/*
 * Pairs the user token with the restrictions token built for the same user.
 */
namespace Dorlavex.Controllers.API.Authentication;

public class TokensForUser
{
	public string UserToken { get; set; }
	public string RestrictionsToken { get; set; }
}
