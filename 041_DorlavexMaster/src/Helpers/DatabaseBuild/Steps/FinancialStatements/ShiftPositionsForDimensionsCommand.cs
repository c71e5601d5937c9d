/*
 * DimensionNameToExclude must match exactly one title. That dimension and its direct children keep
 * their positions, while all other dimensions move by ShiftBy.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    internal class ShiftPositionsForDimensionsCommand
    {
        public string DimensionNameToExclude { get; set; }
        public IEnumerable<Dimension> Dimensions { get; set; }
        public int ShiftBy { get; set; }
    }
}
