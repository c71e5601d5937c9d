/*
 * Returns the build summaries for a given time period.
 */
using System.Collections.Generic;
using Dorlavex.Master.Services.DatabaseBuild;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public interface IBuildSummaries
    {
        IEnumerable<BuildSummary> GetSummariesForPeriod(TimePeriod period);
    }
}
