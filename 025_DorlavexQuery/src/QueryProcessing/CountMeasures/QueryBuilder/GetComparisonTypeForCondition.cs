/*
 * Maps a query XML condition to the numeric comparison used in generated SQL conditions; only
 * less-than, greater-than and equal-to have a mapping.
 */
using QueryXml = Dorlavex.QueryModels.QueryXml;
using System;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder
{
    internal class GetComparisonTypeForCondition
    {
        public static NumericComparisonType Get(QueryXml.Condition condition)
        {
            switch (condition)
            {
                case QueryXml.Condition.LessThan:
                    return NumericComparisonType.LessThan;
                case QueryXml.Condition.GreaterThan:
                    return NumericComparisonType.GreaterThan;
                case QueryXml.Condition.EqualTo:
                    return NumericComparisonType.EqualTo;
                // Any other condition, NotEqualTo included, throws a plain Exception, which
                // propagates out of the measure resolver while it is building its SQL.
                default:
                    throw new Exception("Unsupported condition");
            }
        }
    }
}
