/*
 * TopLevelDimension is checked, ignoring case, against the titles of project dimensions that are
 * not Account's children. Logger records a clash before the exception is thrown.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    internal class ValidateTopLevelDimensionIsNotDuplicatedCommand
    {
        public IBuildLogger Logger { get; set; }
        public Project Project { get; set; }
        public string TopLevelDimension { get; set; }
    }
}
