using System;

namespace Dorlavex.Master.Models.Users.Restrictions;

/// <summary>
/// Shows or hides one dimension, measure or stream (by its id in the database metadata) for the
/// selected users.
/// </summary>
// The Dunet source generator is not available here: the members it gives a [Dunet.Union] record
// (cases deriving from the union, Match dispatching on the case) are written by hand.
[Dunet.Union]
public abstract partial record ItemVisibilityChange
{
    private ItemVisibilityChange() { }

    public abstract TMatchOutput Match<TMatchOutput>(Func<Dimension, TMatchOutput> dimension, Func<Measure, TMatchOutput> measure, Func<Stream, TMatchOutput> stream);
    public abstract void Match(Action<Dimension> dimension, Action<Measure> measure, Action<Stream> stream);

    public sealed partial record Dimension(ItemId ItemId, VisibilityState Visibility, UserSetSelection UserSetSelection) : ItemVisibilityChange
    {
        public override TMatchOutput Match<TMatchOutput>(Func<Dimension, TMatchOutput> dimension, Func<Measure, TMatchOutput> measure, Func<Stream, TMatchOutput> stream) => dimension(this);
        public override void Match(Action<Dimension> dimension, Action<Measure> measure, Action<Stream> stream) => dimension(this);
    }

    public sealed partial record Measure(ItemId ItemId, VisibilityState Visibility, UserSetSelection UserSetSelection) : ItemVisibilityChange
    {
        public override TMatchOutput Match<TMatchOutput>(Func<Dimension, TMatchOutput> dimension, Func<Measure, TMatchOutput> measure, Func<Stream, TMatchOutput> stream) => measure(this);
        public override void Match(Action<Dimension> dimension, Action<Measure> measure, Action<Stream> stream) => measure(this);
    }

    public sealed partial record Stream(ItemId ItemId, VisibilityState Visibility, UserSetSelection UserSetSelection) : ItemVisibilityChange
    {
        public override TMatchOutput Match<TMatchOutput>(Func<Dimension, TMatchOutput> dimension, Func<Measure, TMatchOutput> measure, Func<Stream, TMatchOutput> stream) => stream(this);
        public override void Match(Action<Dimension> dimension, Action<Measure> measure, Action<Stream> stream) => stream(this);
    }
}
