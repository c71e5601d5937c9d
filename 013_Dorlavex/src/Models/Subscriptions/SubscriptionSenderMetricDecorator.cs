/*
 * Wraps another subscription sender. For each attempt that was not skipped, it reports a
 * health-check metric and logs the attempt through DorlavexLogger. The metric is passed as a
 * delegate inside CreateMetricModel, and the metric sender decides when to call it. Result passes
 * through from the wrapped sender.
 */
using System;
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Models.Hangfire.HealthCheckComponents.Requests;
using Newtonsoft.Json;
using Dorlavex.Models.Master;
using Dorlavex.QueryModels;
using Dorlavex.Master.Models;
using Dorlavex.Loggers;

namespace Dorlavex.Models.Subscriptions
{
    internal class SubscriptionSenderMetricDecorator : ISubscriptionSender
    {
        public SubscriptionSenderMetricDecorator(AppContext appContext, ISubscriptionSender decorated)
        {
            AppContext = appContext ?? throw new ArgumentNullException(nameof(appContext));
            Decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
        }

        public SubscriptionSendResult Result => Decorated.Result;
        private AppContext AppContext { get; }
        private ISubscriptionSender Decorated { get; }

        public void Send(ISubscription subscription, bool isTest)
        {
            Decorated.Send(subscription, isTest);
            var result = Decorated.Result;

            // Skipped sends leave no metric or log entry; failures and test sends do.
            if (!result.SkippedSend)
            {
                HealthCheckMetricSender.SendHealthCheckMetric(AppContext.Master.SystemSettingsRepository, AppContext.Master.LicenceSettings, new HealthCheckMetricSender.CreateMetricModel(() => CreateSubscriptionAttemptMetricsRequest(subscription, result, isTest)));
                DorlavexLogger.LogSubscriptionAttempt(AppContext, result, subscription, isTest);
            }
        }

        /// <summary>
        /// The detail JSON records schedule frequency, the alert flag, size in rounded-up
        /// kilobytes, success, and query and total times in whole milliseconds. The timestamp is
        /// taken when the metric is built, not when the send happened.
        /// </summary>
        private static MetricModel CreateSubscriptionAttemptMetricsRequest(ISubscription subscription,
            SubscriptionSendResult result, bool isTest)
        {
            var moment = DateTime.UtcNow;
            var subscribeSchedule = subscription.Schedule;
            // Only favourite subscriptions can be alerts, and FavouriteID is checked before
            // Favourite is read.
            var favouriteIsAlert = subscription.FavouriteID.HasValue && subscription.Favourite.QueryXml.IsAlert();

            return new()
            {
                Count = 1,
                Group = null,
                Detail = JsonConvert.SerializeObject(new
                {
                    frequency = subscribeSchedule.Frequency,
                    alert = favouriteIsAlert,
                    attachment_size = Convert.ToInt32(Math.Ceiling(result.AttachmentSizeInBytes / 1024)),
                    send_status = result.SuccessfulSend ? "Success" : "Failure",
                    favourite_id = !isTest ? (int?)subscription.ID : null,
                    subscription_time = Convert.ToInt32(result.QueryTime.TotalMilliseconds),
                    total_time = Convert.ToInt32(result.TotalTime.TotalMilliseconds),
                    schedule_type = subscription.Type,
                    test = isTest,
                    monthly_day = subscription.Schedule?.DayOfMonth
                }, Formatting.Indented),
                Name = "Subscription Attempt",
                Moment = moment,
                Product = "Dorlavex",
                OrgUserID = subscription.User.ID
            };
        }
    }
}
