using System;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    /// <summary>
    /// Typed equality for the key declared in GetEntityNamesByRuleIdsQuery.cs: both fields must match.
    /// </summary>
    public readonly partial struct EntityIdentifierWithRuleId : IEquatable<EntityIdentifierWithRuleId>
    {
        public bool Equals(EntityIdentifierWithRuleId other) =>
            RuleId == other.RuleId && EntityIdentifier.Equals(other.EntityIdentifier);
    }
}
