namespace Dorlavex.Sync.Client
{
    /// <summary>
    /// The DatabaseType values a data source's database properties hold.
    /// </summary>
    public static class DatabaseTypes
    {
        public const string SQLServer = "SQL Server";
        public const string MySQL = "MySQL";
        public const string Oracle = "Oracle";
        public const string Custom = "Custom";
    }
}
