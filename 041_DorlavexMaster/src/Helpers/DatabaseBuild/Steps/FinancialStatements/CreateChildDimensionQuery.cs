/*
 * Holds the inputs for CreateChildDimension. The IDs of CurrentProjectDimensions are passed to the
 * ID generator.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Master.Models.Project;
using Shared.CQS;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    internal class CreateChildDimensionQuery : IQuery<Dimension>
    {
        public IReadOnlyCollection<Dimension> CurrentProjectDimensions { get; set; }
        public string DimensionName { get; set; }
        public Dimension ParentDimension { get; set; }
        /// <summary>
        /// A null value leaves the child without a global ID.
        /// </summary>
        public Guid? DimensionGlobalId { get; set; }
    }
}
