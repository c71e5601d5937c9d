/*
 * Trims the login name and appends the domain unless an @ is present, so " user " with "@corp"
 * gives "user@corp".
 */
namespace Dorlavex.Master.Contexts.Authentication
{
    public static class GetUsernameForLDAP
    {
        public static string GetUsername(string username, string domain)
        {
            var findUsername = username.Trim();
            return findUsername.Contains("@") ? findUsername : findUsername + domain;
        }
    }
}
