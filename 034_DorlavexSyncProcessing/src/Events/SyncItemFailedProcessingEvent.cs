/*
 * Event carrying the ID of the item whose processing failed and the exception that was raised,
 * both set in the constructor; Subdomain is always an empty string.
 */
using System;
using Newtonsoft.Json;
using Shared.EventBus;

namespace Dorlavex.Sync.Processing.Events
{
    public class SyncItemFailedProcessingEvent : IEvent
    {
        public string Subdomain => string.Empty;

        public SyncItemFailedProcessingEvent(int itemID, Exception exception)
        {
            ItemID = itemID;
            Exception = exception;
        }

        public int ItemID { get; }

        public Exception Exception { get; }
    }
}
