/*
 * Sends a subscription, optionally as a test, and exposes the outcome afterwards through Result.
 */
namespace Dorlavex.Models.Subscriptions
{
    internal interface ISubscriptionSender
    {
        SubscriptionSendResult Result { get; }

        void Send(ISubscription subscription, bool isTest);
    }
}
