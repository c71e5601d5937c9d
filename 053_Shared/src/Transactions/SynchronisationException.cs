using System;

namespace Shared.Transactions
{
    /// <summary>
    /// The exclusive lock of a <see cref="Synchronisation"/> was not granted. ReturnCode is
    /// sp_getapplock's: -1 timeout, -2 cancelled, -3 deadlock victim, -999 call error.
    /// </summary>
    public class SynchronisationException : Exception
    {
        public SynchronisationException(string resourceName, int returnCode)
            : base($"The synchronisation lock '{resourceName}' was not acquired (sp_getapplock returned {returnCode}).")
        {
            ResourceName = resourceName;
            ReturnCode = returnCode;
        }

        public string ResourceName { get; }
        public int ReturnCode { get; }
    }
}
