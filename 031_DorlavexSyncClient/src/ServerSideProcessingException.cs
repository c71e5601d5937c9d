/*
 * Exception type for failures reported from processing on the server side, with the standard
 * constructors plus serialization support.
 */
using System;
using System.Runtime.Serialization;

namespace Dorlavex.Sync.Client
{
    [Serializable]
    internal class ServerSideProcessingException : Exception
    {
        public ServerSideProcessingException()
        {
        }

        public ServerSideProcessingException(string message) : base(message)
        {
        }

        public ServerSideProcessingException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Needed for [Serializable] so the exception can be rebuilt from serialized data.
        /// </summary>
        protected ServerSideProcessingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
