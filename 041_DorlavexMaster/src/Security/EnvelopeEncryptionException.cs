/*
 * Error type that carries a message and, through its second constructor, also the exception that
 * caused the failure.
 */
using System;

namespace Dorlavex.Master.Security
{
    public class EnvelopeEncryptionException : Exception
    {
        public EnvelopeEncryptionException(string message) : base(message)
        {
        }

        public EnvelopeEncryptionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
