/*
 * Decides whether this worker should pause background jobs by reading a pause tag, first on the
 * EC2 instance and then on its auto scaling group. Outside the cloud the answer is always false.
 * In the cloud the answer is cached for one minute in the default memory cache and also kept as
 * the last known state, which is returned when a lookup fails. The lock is per instance, while the
 * cache and last known state are static and shared by all instances.
 */
using Amazon.AutoScaling;
using Amazon.AutoScaling.Model;
using Dorlavex.Master.Abstractions.Background;
using Shared.App;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Amazon.Util;
using System.Runtime.Caching;

namespace Dorlavex.Models.Hangfire
{

    public class WorkerStateSource : IWorkerStateSource
	{
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private IIsCloudy Cloudy { get; }

        public Lazy<IAmazonAutoScaling> AsgClient { get; }

        private const string CACHEKEY = "WorkerState";

        private const string PAUSETAGNAME = "PauseBackgroundJobs";

        private const string ASGTAGNAME = "aws:autoscaling:groupName";

        private readonly object _lock = new object();

        private static readonly MemoryCache MemCache = MemoryCache.Default;

        private static TimeSpan Expiration = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Starts false, so a failure before any successful lookup reports the worker as not
        /// paused.
        /// </summary>
        private static bool LastKnownPauseState = false;

        public WorkerStateSource(IIsCloudy isCloudy)
        {
            Logger.Info("WorkerStateSource instantiated");
            Cloudy = isCloudy;
            // The client is only created on first use, which happens only when the instance has no
            // pause tag but does have a group name.
            AsgClient = new Lazy<IAmazonAutoScaling>(() => new AmazonAutoScalingClient());
        }
        
        public bool IsPaused()
        {
            if (!Cloudy.Is)
            {
                return false;
            }

            lock (_lock)
            {
                // A cached value skips the metadata and API calls until the one-minute entry
                // expires.
                if (MemCache[CACHEKEY] is bool returnValue)
                {
                    return returnValue;
                }

                try
                {
                    // instance-level pause tag
                    var instancePause = EC2InstanceMetadata.GetData($"/tags/instance/{PAUSETAGNAME}");

                    // The comparison ignores case, so "TRUE" or "True" pauses the worker; any
                    // other value falls through to the group check.
                    if (instancePause != null && instancePause.ToLower() == "true")
                    {
                        Logger.Info("Background job processing is paused on {PauseTagLevel}", "EC2");
                        return UpdateCacheAndReturn(true);
                    }

                    // fetch asg name
                    var asgName = EC2InstanceMetadata.GetData($"/tags/instance/{ASGTAGNAME}");

                    // Without a group name there are no group tags to read, so "not paused" is
                    // cached and returned.
                    if (asgName == null)
                    {
                        return UpdateCacheAndReturn(false);
                    }

                    // get asg tags, as asg tags are not exposed through instance metadata
                    var request = new DescribeTagsRequest()
                    {
                        Filters = new List<Filter>()
                        {
                            new Filter()
                            {
                                Name = "auto-scaling-group",
                                Values = new List<string>() { asgName }
                            }
                        }
                    };

                    var asgTags = AsgClient.Value.DescribeTags(request).Tags;

                    if (asgTags.Any(x => x.Key == PAUSETAGNAME && x.Value.ToLower() == "true"))
                    {
                        Logger.Info("Background job processing is paused on {PauseTagLevel}", "ASG");
                        return UpdateCacheAndReturn(true);
                    }

                    return UpdateCacheAndReturn(false);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error determining WorkerState");
                    // Failures are not cached, so the next call tries the lookup again; until then
                    // the last successful answer stands.
                    return LastKnownPauseState;
                }

            }
        }

        private static bool UpdateCacheAndReturn(bool returnValue)
        {
            LastKnownPauseState = returnValue;
            var policy = new CacheItemPolicy
                {AbsoluteExpiration = DateTimeOffset.Now.Add(Expiration)};
            MemCache.Set(CACHEKEY, returnValue, policy);
            return returnValue;
        }

    }
}
