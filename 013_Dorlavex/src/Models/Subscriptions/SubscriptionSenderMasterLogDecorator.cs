/*
 * Wraps another subscription sender and writes to the master logs after it runs. Every non-test
 * attempt goes to the subscription log. Any failure that was not a skip also goes to the error log
 * under the SUBSCRIPTION category. Result is read straight from the wrapped sender.
 */
using System;
using Dorlavex.Models.Master;

namespace Dorlavex.Models.Subscriptions
{
    internal class SubscriptionSenderMasterLogDecorator : ISubscriptionSender
    {
        private DorlavexMaster Master;

        public SubscriptionSenderMasterLogDecorator(DorlavexMaster master, ISubscriptionSender decorated)
        {
            Master = master ?? throw new ArgumentNullException(nameof(master));
            Decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
        }

        public SubscriptionSendResult Result => Decorated.Result;
        private ISubscriptionSender Decorated { get; }

        public void Send(ISubscription subscription, bool isTest)
        {
            Decorated.Send(subscription, isTest);
            var result = Decorated.Result;

            if (!isTest)
            {
                LogToSubscriptionLog(subscription, result);
            }

            // A skipped send has no exception, so this catches real failures only, test sends
            // included.
            if (!result.SuccessfulSend && !result.SkippedSend)
            {
                LogToErrorLog(subscription, result);
            }
        }

        private void LogToErrorLog(ISubscription subscription, SubscriptionSendResult result)
        {
            Master.LogException(subscription.User.Username, "SUBSCRIPTION", result.Exception);
        }

        private void LogToSubscriptionLog(ISubscription subscription, SubscriptionSendResult result)
        {
            // Size is logged in whole kilobytes rounded up, so 1500 bytes gives 2. Success needs
            // both no exception and no skip, so skipped sends log as not sent.
            Master.LogSubscription(
                subscription.User.Username,
                subscription.ID,
                subscription.FavouriteID != null ? subscription.Favourite.Database.Name : string.Empty,
                subscription.FavouriteID != null ? subscription.Favourite.Name : string.Empty,
                subscription.DashboardID != null ? subscription.Dashboard.Name : string.Empty,
                subscription.Type,
                subscription.User.Email,
                Convert.ToInt32(Math.Ceiling(result.AttachmentSizeInBytes / 1024)),
                !result.SkippedSend && result.SuccessfulSend,
                result.Exception);
        }
    }
}
