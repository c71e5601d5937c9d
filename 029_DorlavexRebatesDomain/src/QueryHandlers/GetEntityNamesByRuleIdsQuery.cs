/*
 * Carries entity identifiers, each tied to a rule id, as a query whose result maps each such pair
 * to a name.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.CQS;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    public class GetEntityNamesByRuleIdsQuery : IQuery<IDictionary<EntityIdentifierWithRuleId, string>>
    {
        public GetEntityNamesByRuleIdsQuery(IEnumerable<EntityIdentifierWithRuleId> entityIdentifiers)
        {
            EntityIdentifiers = entityIdentifiers;
        }

        public IEnumerable<EntityIdentifierWithRuleId> EntityIdentifiers { get; }
    }

    public readonly partial struct EntityIdentifierWithRuleId
    {
        public readonly EntityIdentifier EntityIdentifier;
        public readonly int RuleId;

        public EntityIdentifierWithRuleId(int ruleId, EntityIdentifier entityIdentifier)
        {
            RuleId = ruleId;
            EntityIdentifier = entityIdentifier;
        }

        /// <summary>
        /// Hashes both fields, so the same entity under rules 1 and 2 gives two distinct dictionary
        /// keys.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(EntityIdentifier, RuleId);

        /// <summary>
        /// Any object that is not this struct type is unequal; otherwise the typed Equals decides.
        /// </summary>
        public override bool Equals(object obj)
            => obj is EntityIdentifierWithRuleId other && Equals(other);
    }
    
}
