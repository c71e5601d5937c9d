/*
 * Holds a fixed set of query feature switches. Every property is get-only and set once by a
 * constructor, so any switch a constructor does not take stays false. Three IQueryFlags members
 * are implemented explicitly and forward to the FS properties, so callers holding the interface
 * read the same values under other names.
 */
namespace Dorlavex.Master.Contexts.Query
{
    public class QueryFlags : Dorlavex.Query.IQueryFlags
    {
        /// <summary>
        /// Leaves every switch false.
        /// </summary>
        public QueryFlags() { }

        /// <summary>
        /// Custom Query Experience configuration.
        /// </summary>
        public QueryFlags(bool isAnalyticsExpressionParsingDisabled, bool isAnalyticsMultipleTransGuardDisabled, bool isNewGenChartsEnabled, bool shouldAvoidSummaryViews)
        {
            // Only the analytics, chart and summary-view switches are set here, so the FS app,
            // inverse variance and hybrid streams switches stay false.
            IsAnalyticsExpressionParsingDisabled = isAnalyticsExpressionParsingDisabled;
            IsAnalyticsMultipleTransGuardDisabled = isAnalyticsMultipleTransGuardDisabled;
            IsNewGenChartsEnabled = isNewGenChartsEnabled;
            ShouldAvoidSummaryViews = shouldAvoidSummaryViews;
        }

        /// <summary>
        /// Hybrid streams ends up true only when isFsAppEnabled and isHybridStreamsEnabled are both
        /// true; for example, (false, true) gives false.
        /// </summary>
        public QueryFlags(bool isFsAppEnabled, bool isFsInverseVarianceEnabled, bool isHybridStreamsEnabled, bool isAnalyticsExpressionParsingDisabled, bool isAnalyticsMultipleTransGuardDisabled, bool isNewGenChartsEnabled, bool shouldAvoidSummaryViews)
        {
            IsFSAppEnabled = isFsAppEnabled;
            IsFSInverseVarianceEnabled = isFsInverseVarianceEnabled;
            // If FS enabled was turned off, keep hybrid flag off
            IsHybridStreamsEnabled = isFsAppEnabled && isHybridStreamsEnabled;
            IsAnalyticsExpressionParsingDisabled = isAnalyticsExpressionParsingDisabled;
            IsAnalyticsMultipleTransGuardDisabled = isAnalyticsMultipleTransGuardDisabled;
            IsNewGenChartsEnabled = isNewGenChartsEnabled;
            ShouldAvoidSummaryViews = shouldAvoidSummaryViews;
        }

        public bool IsFSAppEnabled { get; }
        public bool IsFSInverseVarianceEnabled { get; }
        public bool IsHybridStreamsEnabled { get; }
        public bool IsAnalyticsExpressionParsingDisabled { get; }
        public bool IsAnalyticsMultipleTransGuardDisabled { get; }
        public bool IsNewGenChartsEnabled { get; }
        public bool ShouldAvoidSummaryViews { get; }

        /// <summary>
        /// No constructor here takes the licence or the trial balance switch, so both stay false.
        /// </summary>
        public bool IsFsLicense { get; }
        public bool IsFSTrialBalance2 { get; }

        /// <summary>
        /// These interface names are reachable only through an IQueryFlags reference. The hybrid
        /// value they return is already forced off when FS app is off.
        /// </summary>
        bool Dorlavex.Query.IQueryFlags.IsFSApp => IsFSAppEnabled;
        bool Dorlavex.Query.IQueryFlags.IsFSInverseVariance => IsFSInverseVarianceEnabled;
        bool Dorlavex.Query.IQueryFlags.IsFSHybridStreams => IsHybridStreamsEnabled;
    }
}
