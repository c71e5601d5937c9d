namespace Dorlavex.Master.BFP.Models
{
    /// <summary>
    /// Date formats of the dates in budget sync items; values are SQL Server CONVERT style numbers,
    /// as a mapping's DateFormatCode expects.
    /// </summary>
    public enum BFPDateFormat
    {
        /// <summary>
        /// yyyy-mm-ddThh:mi:ss.mmm
        /// </summary>
        ISO8601 = 126,
    }
}
