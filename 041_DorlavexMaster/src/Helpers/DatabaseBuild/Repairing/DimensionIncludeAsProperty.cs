/*
 * Fills in the include-as-property setting on non-parent dimensions where it is unset, translating
 * the older boolean flag: true becomes Code and false becomes None.
 */
using System.Linq;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Repairing
{
    internal class DimensionIncludeAsProperty : Repairer
    {
        public bool Repair(Master.Models.Project.Project toRepair)
        {
            // Parents are skipped, and dimensions that already have a value are left alone, so a
            // second run changes nothing.
            var dimensions = toRepair.Dimensions.Where(dimension => !dimension.IsParent).Where(ShouldDimensionBeRepaired).ToList();

            foreach (var dimension in dimensions)
            {
                dimension.IncludeAsPropertyType = MapIncludeAsPropertyBoolean(dimension.IncludeAsPropertyLegacy);
            }

            // Reports whether any dimension was changed.
            return dimensions.Any();
        }

        private static Dimension.IncludeAsProperty MapIncludeAsPropertyBoolean(bool value)
        {
            if (value)
            {
                return Dimension.IncludeAsProperty.Code;
            }
            else
            {
                return Dimension.IncludeAsProperty.None;
            }
        }

        private static bool ShouldDimensionBeRepaired(Dimension dimension)
        {
            return dimension.IncludeAsPropertyType == null;
        }
    }
}
