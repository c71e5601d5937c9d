/*
 * Yields partition numbers from 0 to ConcurrencyLimit − 1 in turn, by taking a shared counter
 * modulo the limit. Create seeds the counter at a random value, so separate sequences start at
 * different points.
 */
using Dorlavex.Sync.Processing.Util;

namespace Dorlavex.Sync.Processing.Partitioning
{
    class RoundRobinPartitionSequence
    {
        public RoundRobinPartitionSequence(int concurrencyLimit, ThreadSafeCounter counter)
        {
            ConcurrencyLimit = concurrencyLimit;
            Counter = counter;
        }

        public int ConcurrencyLimit { get; }

        private ThreadSafeCounter Counter { get; }

        public static RoundRobinPartitionSequence Create(int concurrencyLimit, System.Random random)
        {
            return new RoundRobinPartitionSequence(concurrencyLimit, new ThreadSafeCounter(random.Next()));
        }

        /// <summary>
        /// Limit 4: counter values 10, 11, 12 give 2, 3, 0. A limit of 0 makes the modulo throw
        /// DivideByZeroException.
        /// </summary>
        public long GetNext()
        {
            return Counter.Increment() % ConcurrencyLimit;
        }
    }
}
