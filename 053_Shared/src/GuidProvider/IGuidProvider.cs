using System;

namespace Shared.GuidProvider
{
    public interface IGuidProvider
    {
        /// <summary>A random (version 4) GUID.</summary>
        Guid NewGuid();

        /// <summary>A time-ordered (version 7) GUID: later calls sort after earlier ones.</summary>
        Guid NewV7Guid();
    }
}
