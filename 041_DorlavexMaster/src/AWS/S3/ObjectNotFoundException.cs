using System;

namespace Dorlavex.Master.AWS.S3
{
    /// <summary>
    /// S3 answered "not found" for a key or prefix.
    /// </summary>
    public class ObjectNotFoundException : S3AccessException
    {
        public ObjectNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
