/*
 * Returns the global Hangfire build delay. There is no delay unless running in the cloud, where
 * the value is read from the cloud settings through a context disposed right after the read.
 */
using System;
using Dorlavex.Cloud.Settings.Read;

namespace Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling
{
    public class GlobalBuildDelayProvider : IGlobalBuildDelayProvider
    {
        public TimeSpan GetBuildDelay()
        {
            var hangfireBuildDelay = HangfireBuildDelaySetting.NO_DELAY;
            if (Master.Cloudy.Is)
            {
                using (var cloudContext = Master.Cloudy.GetCloudContext())
                    hangfireBuildDelay = new HangfireBuildDelaySetting(cloudContext.Settings).TypedValue;
            }
            return hangfireBuildDelay;
        }
    }
}
