/*
 * Counts atomically across threads; Increment returns the new value cast to uint, so the step
 * after int.MaxValue returns 2147483648.
 */
using System.Threading;

namespace Dorlavex.Sync.Processing.Util
{
    internal class ThreadSafeCounter
    {
        private int _counter;

        public ThreadSafeCounter(int initialValue = 0)
        {
            _counter = initialValue;
        }

        public uint Increment()
        {
            return (uint)Interlocked.Increment(ref _counter);
        }
    }
}
