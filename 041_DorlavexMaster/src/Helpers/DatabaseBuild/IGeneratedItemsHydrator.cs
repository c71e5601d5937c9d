/*
 * Hydrates project items given their integer IDs.
 */
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public interface IGeneratedItemsHydrator
    {
        void HydrateProjectItems(IEnumerable<int> projectItemIds);
    }
}
