/*
 * Decides whether a running load should stop, given an optional session log ID. None is a shared
 * instance that never trips, for callers with nothing to check.
 */
using CSharpFunctionalExtensions;

namespace Dorlavex.Sync.DataLoad
{
    public abstract class ShortCircuitEvaluator
    {
        public static readonly ShortCircuitEvaluator None = new NullShortCircuitEvaluator();

        public abstract bool HasTripped(Maybe<int> maybeSessionLogID);

        private class NullShortCircuitEvaluator : ShortCircuitEvaluator
        {
            public override bool HasTripped(Maybe<int> sessionLogID)
            {
                return false;
            }
        }
    }
}
