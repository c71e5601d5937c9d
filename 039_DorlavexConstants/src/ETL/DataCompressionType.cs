namespace Dorlavex.Constants.ETL
{
    /// <summary>
    /// Different types of data compression.
    /// </summary>
    public enum DataCompressionType : int
    {
        /// <summary>
        /// The numbers are explicit so stored values keep their meaning; do not renumber them.
        /// </summary>
        None = 0,
        Page = 1,
        Row = 2,

        /// <summary>
        /// No setting given: SQL Server's own default, no compression.
        /// </summary>
        Default = None
    }
}
