using System;
using System.Collections.Immutable;

namespace Dorlavex.Master.Models.Users.Restrictions;

/// <summary>
/// A change to one user's restriction on one database: an update carries sub-database, item
/// visibility and dimension filter edits; a delete clears the restriction.
/// </summary>
// The Dunet source generator is not available here: the members it gives a [Dunet.Union] record
// (cases deriving from the union, Match dispatching on the case) are written by hand.
[Dunet.Union]
public abstract partial record RestrictionChange
{
    private RestrictionChange() { }

    public abstract TMatchOutput Match<TMatchOutput>(Func<Update, TMatchOutput> update, Func<Delete, TMatchOutput> delete);
    public abstract void Match(Action<Update> update, Action<Delete> delete);

    public sealed partial record Update(
        ImmutableList<SubDatabaseAssignmentChange> SubDatabaseAssignmentChanges,
        ImmutableList<ItemVisibilityChange> ItemVisibilityChanges,
        ImmutableList<FilterChange> DimensionFilterChanges
    ) : RestrictionChange
    {
        public override TMatchOutput Match<TMatchOutput>(Func<Update, TMatchOutput> update, Func<Delete, TMatchOutput> delete) => update(this);
        public override void Match(Action<Update> update, Action<Delete> delete) => update(this);
    }

    public sealed partial record Delete : RestrictionChange
    {
        public override TMatchOutput Match<TMatchOutput>(Func<Update, TMatchOutput> update, Func<Delete, TMatchOutput> delete) => delete(this);
        public override void Match(Action<Update> update, Action<Delete> delete) => delete(this);
    }
}
