/*
 * ColumnName is compared with project dimension names, ignoring case. Logger records the error
 * before the exception is thrown.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    internal class DimensionMappingValidatorCommand
    {
        public string ColumnName { get; set; }
        public IBuildLogger Logger { get; set; }
        public Project Project { get; set; }
    }
}
