/*
 * Throws NotAuthorisedException when the user's restrictions list dimensions and none of them is
 * the requested one. Null restrictions, or no dimensions, means no restriction.
 */
using System.Linq;
using Dorlavex.QueryModels;
using Shared.Exceptions;

namespace Dorlavex.Query.Dimensions
{

    public static class UserHasAccessToDimension
    {
        public static void Check(string dimensionName, RestrictionXml restrictions)
        {
            if (restrictions is not null && restrictions.Dimensions?.Count > 0 && restrictions is not null)
            {
                // The comparison uses ==, so it is an exact, case-sensitive match on the dimension
                // name.
                if (restrictions.Dimensions?.Count(e => e.Name == dimensionName) == 0)
                {
                    throw new NotAuthorisedException($"The user does not have access to the dimension requested.");
                }
            }
        }
    }
}
