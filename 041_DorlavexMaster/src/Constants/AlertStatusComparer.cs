/*
 * Ranks alert status strings so that sorting puts Red first, then Yellow, Green and None.
 */
using System.Collections.Generic;

namespace Dorlavex.Master.Constants
{
    public class AlertStatusComparer : IComparer<string>
    {
        private static readonly IDictionary<string, int> ORDER_MAP = new Dictionary<string, int>
        {
            { "Red", 0 },
            { "Yellow", 1 },
            { "Green", 2 },
            { "None", 3 }
        };

        public int Compare(string x, string y)
        {
            // If either side is an unlisted status, the pair compares equal, so the order of that
            // pair is left undecided.
            if(!ORDER_MAP.ContainsKey(x) || !ORDER_MAP.ContainsKey(y))
                return 0;

            // The result is the rank difference, so Compare("Red", "Green") gives 0 - 2 = -2.
            return ORDER_MAP[x] - ORDER_MAP[y];
        }
    }
}
