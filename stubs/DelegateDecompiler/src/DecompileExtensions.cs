// Stand-in for DelegateDecompiler.DecompileExtensions.Decompile: inlines [Computed] members into a query before the
// LINQ provider sees it. No member of Dorlavex is marked [Computed], so the query has nothing to inline.
using System;
using System.Linq;

namespace DelegateDecompiler
{
    public static class DecompileExtensions
    {
        public static IQueryable<T> Decompile<T>(this IQueryable<T> self)
        {
            return self ?? throw new ArgumentNullException(nameof(self));
        }
    }
}
