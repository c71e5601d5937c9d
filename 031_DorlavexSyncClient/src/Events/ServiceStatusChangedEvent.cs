using System;
using Dorlavex.Sync.Client.SyncApi;
using Shared.EventBus;

namespace Dorlavex.Sync.Client.Events
{
    /// <summary>
    /// Published when the service status changes; NextCheck may be null.
    /// </summary>
    public class ServiceStatusChangedEvent : IEvent
    {
        public DateTime? NextCheck { get; set; }
        public ServiceStatus ServiceStatus { get; set; }
        public string Subdomain { get; set; }
    }
}
