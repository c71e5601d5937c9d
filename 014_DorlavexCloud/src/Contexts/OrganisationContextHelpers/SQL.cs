using System.Security.Cryptography;

namespace Dorlavex.Cloud.Contexts.OrganisationContextHelpers
{
    public static class SQL
    {
        public static string GenerateDatabaseName(string subdomain, string prefix, string suffix)
        {
            // Database names put the subdomain in upper case, for example prefix "lx", subdomain
            // "acme-co" and suffix "DATA" give "lxACMECO_DATA".
            return $"{prefix}{SanitiseForSql(subdomain).ToUpper()}_{suffix}";
        }

        public static string GenerateSQLLoginName(string subdomain, string prefix, string suffix = null)
        {
            // Login names are lower case. The underscore is added only when a suffix is given, so
            // "acme-co" with no prefix or suffix becomes "acmeco".
            return $"{prefix}{SanitiseForSql(subdomain).ToLower()}{(suffix != null ? $"_{suffix}" : string.Empty)}";
        }

        internal static string GetOrganisationSqlPrefix(ISettingContext settings)
        {
            var prefix = settings.Organisation_Sql_Prefix;
            // The prefix is trimmed, lower-cased and stripped of hyphens. A null prefix means no
            // prefix.
            if (prefix != null) return SanitiseForSql(prefix.Trim().ToLower());
            return string.Empty;
        }

        private static string SanitiseForSql(string toSanitise)
        {
            // Only hyphens are removed. Other characters pass through unchanged.
            return toSanitise.Replace("-", string.Empty);
        }
    }
}
