/*
 * Models an identifier as exactly one of three cases: an ordinal form, a global form, or All.
 * Callers branch on the case by passing one handler per case to Match.
 */
using System;

namespace Dorlavex.Identity
{
    // Written by hand in place of the members the Dunet source generator gives a [Dunet.Union]
    // record: the cases derive from the union, and Match dispatches on the case.
    public abstract partial record Identifier<TOrdinal, TGlobal>
        where TOrdinal : IOrdinalIdentifier<TOrdinal, TGlobal>
        where TGlobal : IGlobalIdentifier<TGlobal, TOrdinal>
    {
        /// <summary>
        /// Private, so only the three nested records can call it. No type outside the union can
        /// derive from it, which is why three handlers passed to Match cover every case.
        /// </summary>
        private Identifier() { }

        /// <summary>
        /// Invokes exactly one of the three delegates, the one matching the runtime case, and
        /// returns its result; the other two are never called.
        /// </summary>
        public abstract TMatchOutput Match<TMatchOutput>(Func<Ordinal, TMatchOutput> ordinal, Func<Global, TMatchOutput> global, Func<All, TMatchOutput> all);
        public abstract void Match(Action<Ordinal> ordinal, Action<Global> global, Action<All> all);

        public sealed partial record Ordinal : Identifier<TOrdinal, TGlobal>
        {
            public override TMatchOutput Match<TMatchOutput>(Func<Ordinal, TMatchOutput> ordinal, Func<Global, TMatchOutput> global, Func<All, TMatchOutput> all) => ordinal(this);
            public override void Match(Action<Ordinal> ordinal, Action<Global> global, Action<All> all) => ordinal(this);
        }

        public sealed partial record Global : Identifier<TOrdinal, TGlobal>
        {
            public override TMatchOutput Match<TMatchOutput>(Func<Ordinal, TMatchOutput> ordinal, Func<Global, TMatchOutput> global, Func<All, TMatchOutput> all) => global(this);
            public override void Match(Action<Ordinal> ordinal, Action<Global> global, Action<All> all) => global(this);
        }

        public sealed partial record All : Identifier<TOrdinal, TGlobal>
        {
            public override TMatchOutput Match<TMatchOutput>(Func<Ordinal, TMatchOutput> ordinal, Func<Global, TMatchOutput> global, Func<All, TMatchOutput> all) => all(this);
            public override void Match(Action<Ordinal> ordinal, Action<Global> global, Action<All> all) => all(this);
        }
    }
}
