/*
 * Reads dimensions, dimension entities and metadata for one database.
 */
using System.Collections.Generic;
using Dorlavex.Database.Metadata;

namespace Dorlavex.Master.CellComments
{
    public interface IDatabaseUtility
    {
        Dimension GetDimension(string dimension);

        /// <summary>
        /// mode is a free-form string; the tuple-returning method below takes the same pair of
        /// arguments and returns two named strings.
        /// </summary>
        IList<string> GetDimensionEntities(string dimensionName, string mode);

        (string AllDistinct, string ExceptAllocationsDistinct) GetDimensionEntitiesPropertyValuesStrings(string dimensionName, string mode);

        DatabaseMetadata GetMetadata();
    }
}
