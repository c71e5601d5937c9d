using System;
using System.Collections.Immutable;
using Dorlavex.ETL.DatabaseDesigns;

namespace Dorlavex.Master.Models.Users.Restrictions;

/// <summary>
/// One condition of a dimension filter: the named property equals (or does not equal) one of the
/// given values.
/// </summary>
// The Dunet source generator is not available here: the members it gives a [Dunet.Union] record
// (cases deriving from the union, Match dispatching on the case) are written by hand.
[Dunet.Union]
public abstract partial record DimensionFilterCondition
{
    private DimensionFilterCondition() { }

    public abstract TMatchOutput Match<TMatchOutput>(Func<Equal, TMatchOutput> equal, Func<NotEqual, TMatchOutput> notEqual);
    public abstract void Match(Action<Equal> equal, Action<NotEqual> notEqual);

    public sealed partial record Equal(PropertyName Property, ImmutableList<PropertyValue> Values) : DimensionFilterCondition
    {
        public override TMatchOutput Match<TMatchOutput>(Func<Equal, TMatchOutput> equal, Func<NotEqual, TMatchOutput> notEqual) => equal(this);
        public override void Match(Action<Equal> equal, Action<NotEqual> notEqual) => equal(this);
    }

    public sealed partial record NotEqual(PropertyName Property, ImmutableList<PropertyValue> Values) : DimensionFilterCondition
    {
        public override TMatchOutput Match<TMatchOutput>(Func<Equal, TMatchOutput> equal, Func<NotEqual, TMatchOutput> notEqual) => notEqual(this);
        public override void Match(Action<Equal> equal, Action<NotEqual> notEqual) => notEqual(this);
    }
}
