using System;

namespace Dorlavex.Master.Models.Users.Restrictions;

/// <summary>
/// Sets or clears the restriction filter on one dimension (by its id in the database metadata).
/// </summary>
// The Dunet source generator is not available here: the members it gives a [Dunet.Union] record
// (cases deriving from the union, Match dispatching on the case) are written by hand.
[Dunet.Union]
public abstract partial record FilterChange
{
    private FilterChange() { }

    public abstract TMatchOutput Match<TMatchOutput>(Func<Set, TMatchOutput> @set, Func<Clear, TMatchOutput> clear);
    public abstract void Match(Action<Set> @set, Action<Clear> clear);

    public sealed partial record Set(DimensionId DimensionId, DimensionFilter Filter) : FilterChange
    {
        public override TMatchOutput Match<TMatchOutput>(Func<Set, TMatchOutput> @set, Func<Clear, TMatchOutput> clear) => @set(this);
        public override void Match(Action<Set> @set, Action<Clear> clear) => @set(this);
    }

    public sealed partial record Clear(DimensionId DimensionId) : FilterChange
    {
        public override TMatchOutput Match<TMatchOutput>(Func<Set, TMatchOutput> @set, Func<Clear, TMatchOutput> clear) => clear(this);
        public override void Match(Action<Set> @set, Action<Clear> clear) => clear(this);
    }
}
