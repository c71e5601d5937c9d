/*
 * Builds a partner account username from the subdomain, or from "OnPremise" when the subdomain is
 * null, capped at 50 characters.
 */
using Shared.Extensions;

namespace Dorlavex.Master.Contexts.Users.PartnerUser
{
    internal class GeneratePartnerUsername
    {
        private const int UsernameMaxLength = 50;

        public static string Generate(string subdomain, IUserContext userContext)
        {
            string usernameBase = $"Partner_{subdomain ?? "OnPremise"}".Truncate(UsernameMaxLength);
            
            // Example: subdomain "acme" gives "Partner_acme", which is returned as it is if that
            // username is free.
            if (!userContext.DoesUserExistByUsername(usernameBase))
            {
                return usernameBase;
            }

            // Cutting two characters leaves room for "_1", so the result stays within 50; for
            // example, "Partner_acme" becomes "Partner_acme_1".
            var usernameBaseWithFreeSpace = usernameBase.Truncate(UsernameMaxLength - 2);
            return $"{usernameBaseWithFreeSpace}_1";
        }
    }
}
