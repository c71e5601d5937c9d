using System;

namespace Dorlavex.Master.Contexts.DatabaseAction
{
    public static class ABSwapNamingMethod
    {
        /// <summary>
        /// Returns cube naming ready for the next build when doing an ab swap.
        /// </summary>        
        /// <param name="liveDatabaseName">The current cube name presumed to be the Database.Name when doing an ab swap naming</param>
        public static string GetDatabaseName(string liveDatabaseName)
        {
            var buildDatabaseName = liveDatabaseName;

            // Alternates the suffixes: "x_A" becomes "x_B", "x_B" becomes "x_A", and any other
            // name such as "x" becomes "x_A".
            if (buildDatabaseName.EndsWith("_A"))
            {
                buildDatabaseName = liveDatabaseName.Substring(0, liveDatabaseName.Length - 2) + "_B";
            }
            else if (buildDatabaseName.EndsWith("_B"))
            {
                buildDatabaseName = liveDatabaseName.Substring(0, liveDatabaseName.Length - 2) + "_A";
            }
            else
            {
                buildDatabaseName = liveDatabaseName + "_A";
            }

            return buildDatabaseName;
        }
    }
}
