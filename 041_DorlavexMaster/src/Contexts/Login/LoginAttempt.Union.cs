using System;

namespace Dorlavex.Master.Contexts.Login;

// Written by hand in place of the members the Dunet source generator gives a [Dunet.Union]
// record: the cases derive from the union, and Match dispatches on the case.
public abstract partial record LoginAttempt
{
    private LoginAttempt() { }

    public abstract TMatchOutput Match<TMatchOutput>(Func<Allowed, TMatchOutput> allowed, Func<Denied, TMatchOutput> denied);
    public abstract void Match(Action<Allowed> allowed, Action<Denied> denied);

    public sealed partial record Allowed : LoginAttempt
    {
        public override TMatchOutput Match<TMatchOutput>(Func<Allowed, TMatchOutput> allowed, Func<Denied, TMatchOutput> denied) => allowed(this);
        public override void Match(Action<Allowed> allowed, Action<Denied> denied) => allowed(this);
    }

    public sealed partial record Denied : LoginAttempt
    {
        public override TMatchOutput Match<TMatchOutput>(Func<Allowed, TMatchOutput> allowed, Func<Denied, TMatchOutput> denied) => denied(this);
        public override void Match(Action<Allowed> allowed, Action<Denied> denied) => denied(this);
    }
}
