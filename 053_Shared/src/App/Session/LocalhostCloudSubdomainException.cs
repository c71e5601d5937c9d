using System;

namespace Shared.App.Session
{
    /// <summary>
    /// Thrown when the subdomain of a request to a cloud install is asked for and the request came
    /// to "localhost", so it names no organisation.
    /// </summary>
    public class LocalhostCloudSubdomainException : Exception
    {
        public LocalhostCloudSubdomainException(string message)
            : base(message)
        {
        }
    }
}
