namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    /// <summary>
    /// Custom period types have positive IDs; the built-in types in PeriodTypes are negative and
    /// zero is neither.
    /// </summary>
    public static class IsCustomPeriodType
    {
        public static bool CheckPeriodType(int periodTypeId) => periodTypeId > 0;
    }
}
