/*
 * Covers subscription jobs: processing, queuing per database or as a test, scheduling, sending
 * after a scheduled database build or as a test, and a health-check unsubscribe metric. The
 * subdomain is optional and defaults to null.
 */
using Dorlavex.Master.Models;
using Dorlavex.Models.Subscriptions;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Contexts;

namespace Dorlavex.Hangfire
{
    public interface ISubscription
    {
        void Process(string subdomain = null);

        void QueueAllForDatabase(int databaseID, string subdomain = null);

        /// <summary>
        /// Unlike SendTest, which returns nothing, this returns a string to the caller.
        /// </summary>
        string QueueTestSubscription(TestSubscription model, string subdomain = null);

        void SendHealthCheckUnsubscribeMetric(ISystemSettingRepository systemSettings,
            ILicenceSettingContext licenceSettings, Subscribe model, string masterConnectionString);

        void Schedule();

        void SendOnScheduledDatabaseBuild(int databaseID, string subdomain = null);

        void SendTest(TestSubscription subscription, string subdomain = null);
    }
}
