namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions
{
    /// <summary>
    /// The comparison a NumericComparison writes between its two sides.
    /// </summary>
    internal enum NumericComparisonType
    {
        EqualTo,
        NotEqualTo,
        GreaterThan,
        LessThan,
        LessThanOrEqualTo,
        GreaterThanOrEqualTo
    }
}
