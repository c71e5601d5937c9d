using System;

namespace Dorlavex.Master.Models.Users.Restrictions;

/// <summary>
/// Which of the users being changed a change applies to; All is the only case.
/// </summary>
// The Dunet source generator is not available here: the members it gives a [Dunet.Union] record
// (cases deriving from the union, Match dispatching on the case) are written by hand.
[Dunet.Union]
public abstract partial record UserSetSelection
{
    private UserSetSelection() { }

    public abstract TMatchOutput Match<TMatchOutput>(Func<All, TMatchOutput> all);
    public abstract void Match(Action<All> all);

    public sealed partial record All : UserSetSelection
    {
        public override TMatchOutput Match<TMatchOutput>(Func<All, TMatchOutput> all) => all(this);
        public override void Match(Action<All> all) => all(this);
    }
}
