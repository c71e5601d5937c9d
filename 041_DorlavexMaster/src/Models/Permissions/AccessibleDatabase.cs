namespace Dorlavex.Master.Models.Permissions
{
    /// <summary>
    /// A database the user has been given, with the defined period it opens on for them.
    /// </summary>
    public class AccessibleDatabase
    {
        public AccessibleDatabase(Database database, DefinedPeriod definedPeriod)
        {
            Database = database;
            DefinedPeriod = definedPeriod;
        }

        public Database Database { get; }

        /// <summary>
        /// Null when the user has no default period on the database.
        /// </summary>
        public DefinedPeriod DefinedPeriod { get; }
    }
}
