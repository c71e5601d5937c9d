using System;
using System.Collections.Immutable;

namespace Dorlavex.Master.Models.Users.Restrictions;

/// <summary>
/// A dimension's restriction filter: all conditions must hold (And) or any one (Or).
/// </summary>
// The Dunet source generator is not available here: the members it gives a [Dunet.Union] record
// (cases deriving from the union, Match dispatching on the case) are written by hand.
[Dunet.Union]
public abstract partial record DimensionFilter
{
    private DimensionFilter() { }

    public abstract TMatchOutput Match<TMatchOutput>(Func<And, TMatchOutput> @and, Func<Or, TMatchOutput> @or);
    public abstract void Match(Action<And> @and, Action<Or> @or);

    public sealed partial record And(ImmutableList<DimensionFilterCondition> Conditions) : DimensionFilter
    {
        public override TMatchOutput Match<TMatchOutput>(Func<And, TMatchOutput> @and, Func<Or, TMatchOutput> @or) => @and(this);
        public override void Match(Action<And> @and, Action<Or> @or) => @and(this);
    }

    public sealed partial record Or(ImmutableList<DimensionFilterCondition> Conditions) : DimensionFilter
    {
        public override TMatchOutput Match<TMatchOutput>(Func<And, TMatchOutput> @and, Func<Or, TMatchOutput> @or) => @or(this);
        public override void Match(Action<And> @and, Action<Or> @or) => @or(this);
    }
}
