/*
 * Exception reporting how many items failed and passed. Message is always the failed-items
 * sentence, whatever message was passed to the constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Dorlavex.Sync.Client
{
    [Serializable]
    public class ItemFailedException : Exception
    {
        public ItemFailedException()
        {
        }

        public ItemFailedException(string message) : base(message)
        {
        }

        /// <summary>
        /// This constructor passes no message to the base class. The text comes entirely from the
        /// overridden Message and EventViewerMessage.
        /// </summary>
        public ItemFailedException(int failedItemsCount, int passedItemsCount)
        {
            FailedItemsCount = failedItemsCount;
            PassedItemsCount = passedItemsCount;
        }

        public ItemFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ItemFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public string EventViewerMessage => $"{FailedItemsMessage} {PassedItemsMessage}";

        public int FailedItemsCount { get; set; }

        public string FailedItemsMessage
        {
            get
            {
                // Only counts above 1 take the plural: 1 or 0 give "item failed.", and 3 gives "3
                // items failed."
                var plural = FailedItemsCount > 1 ? "s" : "";
                return $"{FailedItemsCount} item{plural} failed.";
            }
        }

        public override string Message => FailedItemsMessage;

        public int PassedItemsCount { get; set; }

        public string PassedItemsMessage
        {
            get
            {
                // Unlike the failed message, zero is also plural: 0 gives "0 items passed.", 1
                // gives "1 item passed."
                var plural = PassedItemsCount > 1 || PassedItemsCount == 0 ? "s" : "";
                return $"{PassedItemsCount} item{plural} passed.";
            }
        }
    }
}
