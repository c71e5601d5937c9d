namespace Dorlavex.Master.Helpers.DatabaseUsage
{
    /// <summary>
    /// Database Size Details, the size is in Megabytes
    /// </summary>
    public class DatabaseSizeDetails
    {
        public string DatabaseName { get; set; }

        /// <summary>
        /// Megabytes, not bytes or pages.
        /// </summary>
        public decimal SizeInMegabytes { get; set; }
    }
}
