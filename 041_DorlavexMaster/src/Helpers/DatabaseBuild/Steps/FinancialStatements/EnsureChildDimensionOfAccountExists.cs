using Dorlavex.Master.Models.Project;
using Shared.CQS;
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    /// <summary>
    /// <para>
    /// The 'EnsureChildDimensionOfAccountExists' command handler is responsible for ensuring a child dimension of the 'Account' dimension exists (i.e. as an additional dimension).<br />
    /// It creates the dimension as a child of 'Account', adds the dimension to the project, and shifts the positions of the other dimensions.
    /// </para>
    /// </summary>
    internal class EnsureChildDimensionOfAccountExists : ICommandHandler<EnsureChildDimensionOfAccountExistsCommand>
    {
        /// <summary>
        /// Does nothing if a dimension with this title already exists, so repeat calls add at most
        /// one child.
        /// </summary>
        public void Handle(EnsureChildDimensionOfAccountExistsCommand command)
        {
            if (!FinanceStatementsUtilities.DoesDimensionExist(command.DimensionName, command.Project))
            {
                var parentDimension = FinanceStatementsUtilities.GetAccountDimension(command.Project);

                Dimension dimension = new CreateChildDimension().Handle(new CreateChildDimensionQuery {CurrentProjectDimensions = command.Project.Dimensions, ParentDimension = parentDimension, DimensionName = command.DimensionName, DimensionGlobalId = command.DimensionGlobalId});
                new AddChildDimensionToProject().Handle(new AddChildDimensionToProjectCommand { Project = command.Project, ChildDimensionToAdd = dimension, ParentDimension = parentDimension });

                // Shifts every dimension outside Account and its children by 1, matching the
                // single child added.
                new ShiftPositionsForDimensions().Handle(new ShiftPositionsForDimensionsCommand{DimensionNameToExclude = parentDimension.Title,Dimensions = command.Project.Dimensions,ShiftBy = 1});
            }
        }
    }
}
