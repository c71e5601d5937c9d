using Dorlavex.Master.Helpers.DatabaseBuild.Logging;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    /// <summary>
    /// <para>
    /// The 'LogDimensionMapping' command contains the necessary infomration for performing the log.
    /// </para>
    /// </summary>
    public class LogDimensionMappingCommand
    {
        /// <summary>
        /// Name of the column that was mapped as a child of Account.
        /// </summary>
        public string ColumnName { get; set; }
        public IBuildLogger Logger { get; set; }
    }
}
