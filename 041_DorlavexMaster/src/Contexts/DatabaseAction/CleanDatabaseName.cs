namespace Dorlavex.Master.Contexts.DatabaseAction
{
    public static class CleanDatabaseName
    {
        /// <summary>
        /// Returns the 'clean' cube name which doesn't include the _A or _B parts
        /// </summary>
        /// <param name="buildDatabaseName">The 'possibly' dirty database name including _A or _B on the end.  This would be database.BuildDatabase</param>
        /// <returns>The clean database name</returns>
        public static string GetCleanDatabaseName(string buildDatabaseName)
        {
            var cleanDatabaseName = buildDatabaseName;
            // Only one suffix is removed, so "x_A_B" becomes "x_A".
            if (cleanDatabaseName.EndsWith("_A") || cleanDatabaseName.EndsWith("_B"))
            {
                cleanDatabaseName = cleanDatabaseName.Substring(0, buildDatabaseName.Length - 2);
            }

            return cleanDatabaseName;
        }
    }
}
