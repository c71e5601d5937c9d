/*
 * Derives one count measure per dimension of the given metadata, in dimension order. Each measure
 * is named after its dimension and uses the "#,##0" format, which shows 12345.6 as 12,346.
 */
using System.Collections.Generic;

namespace Dorlavex.Database.Metadata.Loader
{
    public class CountMeasureMetadataLoader
    {
        public static List<Measure> Generate(DatabaseMetadata databaseMetadata)
        {
            var countMeasures = new List<Measure>();
            foreach (var dimensionMetadata in databaseMetadata.Dimensions)
            {
                countMeasures.Add(new Measure
                {
                    Name = dimensionMetadata.Name,
                    Format = "#,##0"
                });
            }
            return countMeasures;
        }
    }
}
