/*
 * Returns a database's build duration wrapped in Maybe, so the result may hold no value.
 */
using System;
using CSharpFunctionalExtensions;

namespace Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling
{
    public interface IBuildDurationCalculator
    {
        Maybe<TimeSpan> GetBuildDuration(int databaseID);
    }
}
