/*
 * Lets variance and percent-variance columns use the scalars of both the current and the previous
 * measure column. Each referenced scalar is copied under a key prefixed with Current_ or
 * Previous_, which keeps the same key from the two columns apart.
 */
using System.Collections.Generic;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars
{
    class VarianceScalars
    {
        internal static void CreateAndAddScalars(MeasureColumn currentColumn, MeasureColumn previousColumn, MeasureColumn varianceColumn, MeasureColumn percentVarianceColumn)
        {
            string period = "Current";
            string previous = "Previous";
            AddScalarsforVarianceColumns(currentColumn, varianceColumn, percentVarianceColumn, period);
            AddScalarsforVarianceColumns(previousColumn, varianceColumn, percentVarianceColumn, previous);
        }
        internal static void AddScalarsforVarianceColumns(MeasureColumn measureColumn, MeasureColumn varianceColumn, MeasureColumn percentVarianceColumn, string period)
        {
            foreach (KeyValuePair<string, Scalar> scalar in measureColumn.ReferencedScalars)
            {
                // Braced keys keep braces around the prefixed name, so {Sales} becomes
                // {Current_Sales}, while plain keys such as Count become Current_Count. Every
                // brace in the key is removed before the prefix is added.
                if (scalar.Key.Contains("{"))
                {
                    string columnTitle = scalar.Key.Replace("{", "").Replace("}", "");

                    // Both target columns receive the same key and the same Scalar reference.
                    varianceColumn.ReferencedScalars.Add("{" + period + "_" + columnTitle + "}", scalar.Value);
                    percentVarianceColumn.ReferencedScalars.Add("{" + period + "_" + columnTitle + "}", scalar.Value);
                }
                else
                {
                    varianceColumn.ReferencedScalars.Add(period + "_" + scalar.Key, scalar.Value);
                    percentVarianceColumn.ReferencedScalars.Add(period + "_" + scalar.Key, scalar.Value);
                }
            }
        }
    }
}
