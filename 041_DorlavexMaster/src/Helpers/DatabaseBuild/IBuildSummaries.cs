using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public interface IBuildSummaries
    {
        /// <summary>
        /// Returns the build summaries that fall within the period.
        /// </summary>
        IEnumerable<BuildSummary> GetSummariesForPeriod(TimePeriod period);
    }
}
