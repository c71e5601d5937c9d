/*
 * DimensionGlobalId is given to the new child only when no project dimension already has
 * DimensionName as its title.
 */
using System;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    internal class EnsureChildDimensionOfAccountExistsCommand
    {
        public Guid DimensionGlobalId { get; internal set; }
        public string DimensionName { get; set; }
        public Project Project { get; set; }
    }
}
