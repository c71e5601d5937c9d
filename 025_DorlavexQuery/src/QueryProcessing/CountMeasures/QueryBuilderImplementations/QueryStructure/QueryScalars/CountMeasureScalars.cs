using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars
{
    /// <summary>
    /// Links a column to an existing Count scalar under the given key.
    /// </summary>
    static class CountMeasureScalars
    {
        // A count-of-measure column reuses the Count scalar of the column it refers to.
        public static void CreateAndAddCountMeasureScalar(MeasureColumn measureColumn, MeasureColumn referenceMeasureColumn, string period)
        {
            // Throws if the reference column has no "Count" key, or if this column already has the
            // key given by period.
            measureColumn.ReferencedScalars.Add(period, referenceMeasureColumn.ReferencedScalars["Count"]);
        }
    }
}
