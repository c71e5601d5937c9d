/*
 * Maps a column's total option to a new calculator. A new instance is needed for each column
 * because every calculator keeps its own running state.
 */
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal.CustomCalculatedTotalModes;
using Dorlavex.QueryModels;
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal
{
    public class CustomTotalHelper
    {
        public static ICustomTotalHeaderCalculator GenerateCustomColumnTotalCalculator(ColumnTotalOption columnMode)
        {
            switch (columnMode)
            {
                case ColumnTotalOption.Sum:
                    return new CalculateSumTotal();
                case ColumnTotalOption.Min:
                    return new CalculateMinTotal();
                case ColumnTotalOption.Max:
                    return new CalculateMaxTotal();
                // Average and Mean share the same mean calculator.
                case ColumnTotalOption.Average:
                case ColumnTotalOption.Mean:
                    return new CalculateMeanTotal();
                case ColumnTotalOption.Median:
                    return new CalculateMedianTotal();
                case ColumnTotalOption.Mode:
                    return new CalculateModeTotal();
                // Every other option, including Static, gets a StaticTotal labelled with the
                // localized calculated text; CustomCalculatedTotalHeader depends on this for its
                // static columns.
                default:
                    return new StaticTotal(Language.Calculated);
            }
        }
    }
}
