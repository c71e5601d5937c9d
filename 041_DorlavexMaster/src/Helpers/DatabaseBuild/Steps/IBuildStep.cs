/*
 * A build step that executes, reports its duration and writes a summary log to an IBuildLogger.
 */
using System;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal interface IBuildStep
    {
        TimeSpan Duration { get; }
        void AddStepSummaryLogTo(IBuildLogger logs);
        void Execute();
    }
}
