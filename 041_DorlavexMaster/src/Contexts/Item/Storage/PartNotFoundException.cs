/*
 * Signals a missing part, and because it derives from ItemStorageException, handlers of that type
 * also catch it.
 */
using System;

namespace Dorlavex.Master.Contexts.Item.Storage
{
    public class PartNotFoundException : ItemStorageException
    {
        public PartNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public PartNotFoundException(string message)
            : base(message)
        {
        }
    }
}
