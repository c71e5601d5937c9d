/*
 * Collects the outcome of one subscription send: timings, attachment size, skip flag and failure
 * type. A send counts as successful whenever no exception was recorded, which includes skipped
 * sends.
 */
using System;

namespace Dorlavex.Models.Subscriptions
{
    public class SubscriptionSendResult
    {
        public decimal AttachmentSizeInBytes { get; set; }
        public Exception Exception { get; set; }
        public SubscriptionFailureType FailureType { get; set; }
        public TimeSpan QueryTime { get; set; }
        public bool SkippedSend { get; set; }
        public bool SuccessfulSend => Exception == null;
        public TimeSpan TotalTime { get; set; }
    }
}
