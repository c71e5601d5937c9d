using System;
using System.Net;

namespace Shared.Exceptions
{
    /// <summary>
    /// The object has changed since the version the caller holds (a stale previous version).
    /// </summary>
    public class NotModifiedException : SharedException
    {
        public NotModifiedException(Type type, string id)
            : base(HttpStatusCode.NotModified, $"{type?.Name} {id} is not the current version.")
        {
            Type = type;
            ID = id;
        }

        public Type Type { get; }
        public string ID { get; }
    }
}
