/*
 * Builds a new child dimension but does not attach it. The caller must add it to the project and
 * to the parent's ChildDimensions.
 */
using System.Linq;
using Dorlavex.Master.Helpers.DatabaseBuild.BuildTimeProjectProcessing;
using Dorlavex.Master.Models.Project;
using Shared.CQS;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    /// <summary>
    /// <para>
    /// The 'CreateChildDimension' query handler is responsible for creating a child dimension from a given parent dimension.
    /// </para>
    /// </summary>
    internal class CreateChildDimension : IQueryHandler<CreateChildDimensionQuery, Dimension>
    {                        
        public Dimension Handle (CreateChildDimensionQuery command)
        {
            // With no children the new child gets position 2. With children at positions 2 and 5,
            // it gets 6.
            var maxPosition = 1;
            if (command.ParentDimension.ChildDimensions.Count != 0)
            {
                maxPosition = (from p in command.ParentDimension.ChildDimensions
                               select p.Position).Max();
            }
            
            // The child's ID is generated from its name together with the IDs of the dimensions
            // already in the project.
            return new Dimension
            {
                Name = command.DimensionName,
                Position = maxPosition + 1,
                IncludeAsPropertyType = Dimension.IncludeAsProperty.Code,
                HideCode = false,
                IsLocked = false,
                Title = command.DimensionName,
                GlobalID = command.DimensionGlobalId,
                ParentDimension = command.ParentDimension,
                ParentID = command.ParentDimension.ID,
                ID = new DeterministicIDGenerator().Generate(command.DimensionName, command.CurrentProjectDimensions.Select(dim => dim.ID))
            };
        }
    }
}
