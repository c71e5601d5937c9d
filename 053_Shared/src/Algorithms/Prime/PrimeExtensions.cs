namespace Shared.Algorithms.Prime
{
    public static class PrimeExtensions
    {
        /// <summary>
        /// The smallest prime at or above the number (2 for anything below 2); null when no such
        /// prime fits in an int.
        /// </summary>
        public static int? GetNextClosestPrime(this int number)
        {
            for (long candidate = number < 2 ? 2 : number; candidate <= int.MaxValue; candidate++)
            {
                if (IsPrime(candidate))
                {
                    return (int)candidate;
                }
            }
            return null;
        }

        private static bool IsPrime(long candidate)
        {
            if (candidate < 2) return false;
            if (candidate % 2 == 0) return candidate == 2;
            for (long divisor = 3; divisor * divisor <= candidate; divisor += 2)
            {
                if (candidate % divisor == 0) return false;
            }
            return true;
        }
    }
}
