/*
 * Checks whether a rule's current brackets may be changed, giving any errors found as an immutable
 * list.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.Helpers
{
    public interface ISetBracketsHelper
    {
        Task<ImmutableList<Error>> CheckBracketsCanBeChanged(IList<Bracket> currentBrackets);
    }
}
