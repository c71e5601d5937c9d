using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

namespace Shared.FunctionalExtensions
{
    public static class EnumerableResultExtensions
    {
        /// <summary>
        /// The errors of the failed results, in order; successes are skipped.
        /// </summary>
        public static IEnumerable<string> SelectErrors(this IEnumerable<Result> results)
        {
            return results.Where(r => r.IsFailure).Select(r => r.Error);
        }
    }
}
