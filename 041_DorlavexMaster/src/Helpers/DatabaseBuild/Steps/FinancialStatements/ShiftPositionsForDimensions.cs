using System.Linq;
using Dorlavex.Master.Models.Project;
using Shared.CQS;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    /// <summary>
    /// <para>
    /// The 'ShiftPositionsForDimensions' command handler is responsible for shifting the position of each dimension for a project.
    /// This allows the 'Account' dimension to have a custom position, but also allows for places where project dimensions are used in visualisations to be generated correctly.
    /// </para>
    /// </summary>
    internal class ShiftPositionsForDimensions : ICommandHandler<ShiftPositionsForDimensionsCommand>
    {
        /// <summary>
        /// GetTheDimensionID throws unless exactly one dimension has the excluded title. That
        /// dimension and its direct children keep their positions; all others move by ShiftBy.
        /// </summary>
        public void Handle (ShiftPositionsForDimensionsCommand command)
        {
            var topLevelDimensionIDToExclude = FinanceStatementsUtilities.GetTheDimensionID(command.DimensionNameToExclude, command.Dimensions);
            foreach (var d in command.Dimensions.Where(d => (d.ParentID != topLevelDimensionIDToExclude) && (d.ID != topLevelDimensionIDToExclude)))
            {
                d.Position += command.ShiftBy;
            }
        }
    }
}
