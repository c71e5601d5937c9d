using Shared.Exceptions;

namespace Dorlavex.Sync.Server.Exceptions
{
    /// <summary>
    /// No open (Syncing) session log was found for the item or source a sync end or fail command names.
    /// Message queues do not retry it.
    /// </summary>
    public class OpenSessionNotFoundException : NotFoundException
    {
        public OpenSessionNotFoundException(string message) : base(message)
        {
        }
    }
}
