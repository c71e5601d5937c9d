using System;

namespace Dorlavex.Master.Abstractions.AppGeneratedItems
{
    /// <summary>
    /// Which app-generated data this is and when it last changed; an item synced after that
    /// moment is up to date.
    /// </summary>
    public class AppGeneratedMetadata
    {
        public AppGeneratedMetadata(AppGeneratedDataId id, DateTimeOffset modified)
        {
            Id = id;
            VersionTimeStamp = modified;
        }

        public AppGeneratedDataId Id { get; }

        public DateTimeOffset VersionTimeStamp { get; }
    }
}
