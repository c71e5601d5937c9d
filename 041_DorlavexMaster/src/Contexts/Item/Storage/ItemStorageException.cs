/*
 * Base exception for item storage failures, which can wrap an inner exception so callers catch one
 * type.
 */
using System;

namespace Dorlavex.Master.Contexts.Item.Storage
{
    public class ItemStorageException : Exception
    {
        public ItemStorageException(string message) : base(message)
        {
        }

        public ItemStorageException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
