/*
 * An immutable set of feature switches built once in the constructor. The FS switches are gated by
 * a hierarchy, while the other switches are kept as passed.
 */
namespace Dorlavex.Query
{
    public class QueryFlags : IQueryFlags
    {
        public QueryFlags(bool isFsLicense = false, bool isFsApp = false, bool isFsInverseVariance = false,
            bool isFsHybridStreams = false, bool isFsTrialBalance2 = false, bool isAnalyticsExpressionParsingDisabled = false, bool isAnalyticsMultipleTransGuardDisabled = false, bool isNewGenChartsEnabled = false, bool shouldAvoidSummaryViews = false)
        {
            IsFsLicense = isFsLicense;
            // A dependent flag is read back from the property just set, so the assignment order
            // matters. IsFSApp needs the license, and the three FS features need IsFSApp. For
            // example, isFsApp = true with isFsLicense = false leaves all four false.
            IsFSApp = IsFsLicense && isFsApp;
            IsFSHybridStreams = IsFSApp && isFsHybridStreams;
            IsFSInverseVariance = IsFSApp && isFsInverseVariance;
            IsFSTrialBalance2 = IsFSApp && isFsTrialBalance2;
            // These switches have no dependency and are copied unchanged.
            IsAnalyticsExpressionParsingDisabled = isAnalyticsExpressionParsingDisabled;
            IsAnalyticsMultipleTransGuardDisabled = isAnalyticsMultipleTransGuardDisabled;
            IsNewGenChartsEnabled = isNewGenChartsEnabled;
            ShouldAvoidSummaryViews = shouldAvoidSummaryViews;
        }

        public bool IsAnalyticsExpressionParsingDisabled { get; }

        public bool IsAnalyticsMultipleTransGuardDisabled { get; }

        public bool IsFsLicense { get; }

        public bool IsFSApp { get; }

        public bool IsFSInverseVariance { get; }

        public bool IsFSHybridStreams { get; }

        public bool IsFSTrialBalance2 { get; }

        public bool IsNewGenChartsEnabled { get; }

        public bool ShouldAvoidSummaryViews { get; }
    }
}
