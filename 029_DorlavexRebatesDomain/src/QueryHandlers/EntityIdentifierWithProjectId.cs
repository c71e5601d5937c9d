using System;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    /// <summary>
    /// Typed equality for the key declared in GetEntityNamesByProjectIds.cs: both fields must match.
    /// </summary>
    public readonly partial struct EntityIdentifierWithProjectId : IEquatable<EntityIdentifierWithProjectId>
    {
        public bool Equals(EntityIdentifierWithProjectId other) =>
            ProjectId == other.ProjectId && EntityIdentifier.Equals(other.EntityIdentifier);
    }
}
