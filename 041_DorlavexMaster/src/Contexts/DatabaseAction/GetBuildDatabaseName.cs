namespace Dorlavex.Master.Contexts.DatabaseAction
{
    /// <summary>
    /// Returns the name of the database to build, either the next A/B swap name or the clean name with "_" replaced by "_Build_", depending on the database.UseABSwap
    /// </summary>
    public class GetBuildDatabaseName
    {
        public static string Get(string currentDatabaseName, bool useABSwap)
        {
            if (!useABSwap)
            {
                return GetNonABSwapDatabaseName(currentDatabaseName);
            }

            return ABSwapNamingMethod.GetDatabaseName(currentDatabaseName);
        }

        public static string GetNonABSwapDatabaseName(string currentDatabaseName)
        {
            var cleanDatabaseName = CleanDatabaseName.GetCleanDatabaseName(currentDatabaseName);

            // Every underscore is replaced, so "acme_42_A" becomes "acme_Build_42", and a prefix
            // that already contains underscores gets more than one "_Build_".
            return cleanDatabaseName.Replace("_", "_Build_");
        }
    }
}
