/*
 * An immutable pair of condition and raw string value for one measure criterion. QuerySelections
 * keeps these in a list per measure identifier.
 */
using Dorlavex.QueryModels;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Measures
{
    internal class MeasureSelection
    {
        internal MeasureSelection(QueryXml.Condition condition, string value)
        {
            Condition = condition;
            Value = value;
        }

        public QueryXml.Condition Condition { get; }

        public string Value { get; }
    }
}
