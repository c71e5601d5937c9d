using Shared.CQS;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    /// <summary>
    /// <para>
    /// The 'LogDimensionMapping' command handler is responsible for logging the mapping of an additional dimension.
    /// </para>
    /// </summary>
    internal class LogDimensionMapping : ICommandHandler<LogDimensionMappingCommand>
    {
        /// <summary>
        /// Written once per added child, after it is mapped.
        /// </summary>
        public void Handle(LogDimensionMappingCommand command)
        {
            command.Logger.Log(new LogEntry("INFO", "Dimension Mapped", command.ColumnName + " Has been mapped as a child dimension for 'Account'"), true);
        }
    }
}
