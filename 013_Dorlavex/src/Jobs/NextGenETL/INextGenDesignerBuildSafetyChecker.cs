/*
 * Runs pre-build and post-build checks that return lists of strings; the post-build check takes
 * the build status, the timings and a nullable NextGen extraction end time.
 */
using Dorlavex.EventHandlers.DatabaseBuildStarted;
using System;
using System.Collections.Generic;

namespace Dorlavex.Jobs.NextGenETL
{
    public interface INextGenDesignerBuildSafetyChecker
    {
        IList<string> PostBuildCheck(DesignerBuildStatus status, DateTimeOffset buildStartTime, DateTimeOffset classicDataLoadEndTime, DateTimeOffset? nextGenExtractionEndTime);

        IList<string> PreBuildCheck();
    }
}
