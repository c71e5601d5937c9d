/*
 * Holds the child, its parent and the project. The handler appends the child to the project's
 * dimensions and to the parent's ChildDimensions.
 */
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    internal class AddChildDimensionToProjectCommand
    {
        public Dimension ChildDimensionToAdd { get; set; }
        public Dimension ParentDimension { get; set; }
        public Models.Project.Project Project { get; set; }
    }
}
