/*
 * Turns build details, taken at a given moment, into a sequence of database build deferrals.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling
{
    public interface IBuildDeferralCalculator
    {
        IEnumerable<DatabaseBuildDeferral> GetDeferrals(DateTimeOffset atTime, IEnumerable<DatabaseBuildDetail> buildDetails);
    }
}
