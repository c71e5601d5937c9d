/*
 * Wraps another subscription sender and updates the subscription's schedule from the outcome,
 * saving through the master context. Test sends never touch the schedule. Successes, skips and
 * non-retryable failures move to the next calculated run with the retry count reset. A query or
 * SMTP failure is retried by raising RetryCount, provided fewer than two retries have happened and
 * the frequency is not OnScheduledDatabaseBuild.
 */
using System;
using System.Collections.Generic;
using NLog;
using Dorlavex.Master.Contexts.Subscription;
using Dorlavex.Models.Master;
using Shared.Extensions;

namespace Dorlavex.Models.Subscriptions
{
    internal class SubscriptionSenderScheduleDecorator : ISubscriptionSender
    {
        /// <summary>
        /// Retry counts 0 and 1 allow another attempt, so one run gets up to three attempts. The
        /// third failure logs an error and moves to the next run.
        /// </summary>
        private const int MAX_NUMBER_OF_RETRIES = 2;
        public static List<SubscriptionFailureType> RetryableSubscriptionFailureTypes = new List<SubscriptionFailureType>
        {
            SubscriptionFailureType.SmtpSendFailed,
            SubscriptionFailureType.QueryFailed
        };

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public SubscriptionSenderScheduleDecorator(DorlavexMaster master, NextRunTimeCalculator nextRunTimeCalculator, ISubscriptionSender decorated)
        {
            Master = master ?? throw new ArgumentNullException(nameof(master));
            Decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
            NextRunTimeCalculator = nextRunTimeCalculator ?? throw new ArgumentNullException(nameof(nextRunTimeCalculator));
        }

        public SubscriptionSendResult Result => Decorated.Result;
        private ISubscriptionSender Decorated { get; }
        private DorlavexMaster Master { get; }
        private NextRunTimeCalculator NextRunTimeCalculator { get; }

        public void Send(ISubscription subscription, bool isTest)
        {
            Decorated.Send(subscription, isTest);

            if (isTest)
            {
                return;
            }

            var result = Decorated.Result;

            if (result.SuccessfulSend || result.SkippedSend)
            {
                ScheduleForNextRun(subscription);
            }
            else if (result.FailureType.EqualsOneOf(RetryableSubscriptionFailureTypes.ToArray()) && subscription.RetryCount < MAX_NUMBER_OF_RETRIES
                                                                                      && subscription.Schedule?.Frequency != "OnScheduledDatabaseBuild")
            {
                // Failures that will be retried are logged as warnings; final ones are logged as
                // errors.
                LogFailedAttempt(LogLevel.Warn, subscription, result);
                ScheduleForRetry(subscription);
            }
            else
            {
                LogFailedAttempt(LogLevel.Error, subscription, result);
                ScheduleForNextRun(subscription);
            }
        }

        private static void LogFailedAttempt(LogLevel logLevel, ISubscription subscription, SubscriptionSendResult result)
        {
            // The attempt number is RetryCount + 1, so the first failure logs attempt 1. The name
            // comes from the favourite, or else the dashboard.
            Logger.Log(logLevel, result.Exception,
                "Sending subscription {id} {name} failed with type of {failureType} on attempt {attemptNumber}.",
                subscription.ID,
                subscription.FavouriteID != null ? subscription.Favourite.Name : subscription.Dashboard.Name,
                result.FailureType,
                subscription.RetryCount + 1);
        }

        private void ScheduleForNextRun(ISubscription subscription)
        {
            subscription.RetryCount = 0;
            // The next run is calculated in the subscriber's time zone.
            subscription.NextRun = NextRunTimeCalculator.Calculate(subscription.Schedule, subscription.User.TimeZoneInfo);
            Master.SaveChanges();
        }

        private void ScheduleForRetry(ISubscription subscription)
        {
            // NextRun is left unchanged; only the raised count is saved.
            subscription.RetryCount++;
            Master.SaveChanges();
        }
    }
}
