namespace Dorlavex.Query
{
    /// <summary>
    /// Feature switches that shape how a query is built and run.
    /// </summary>
    public interface IQueryFlags
    {
        bool IsAnalyticsExpressionParsingDisabled { get; }

        bool IsAnalyticsMultipleTransGuardDisabled { get; }

        bool IsFsLicense { get; }

        bool IsFSApp { get; }

        bool IsFSInverseVariance { get; }

        bool IsFSHybridStreams { get; }

        bool IsFSTrialBalance2 { get; }

        bool IsNewGenChartsEnabled { get; }

        bool ShouldAvoidSummaryViews { get; }
    }
}
