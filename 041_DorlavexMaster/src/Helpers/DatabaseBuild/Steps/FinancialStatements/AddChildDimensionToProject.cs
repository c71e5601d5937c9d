using Dorlavex.Master.Models.Project;
using Shared.CQS;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    /// <summary>
    /// <para>
    /// The 'AddChildDimensionToProject' command handler is responsible for:
    ///     - Adding a dimension to the respective project (i.e. for custom statements and additional dimensions, dimensions are added as children of the 'Account' dimension)'.
    ///     - Adding a child to the parent dimension's collection of child dimensions
    /// </para>
    /// </summary>
    internal class AddChildDimensionToProject : ICommandHandler<AddChildDimensionToProjectCommand>
    {
        /// <summary>
        /// Both collections must be updated together: the project list drives lookups and ID
        /// generation, while the parent's list drives the shift exclusions and duplicate checks.
        /// </summary>
        public void Handle(AddChildDimensionToProjectCommand command)
        {
            command.Project.Dimensions.Add(command.ChildDimensionToAdd);
            command.ParentDimension.ChildDimensions.Add(command.ChildDimensionToAdd);
        }
    }
}
