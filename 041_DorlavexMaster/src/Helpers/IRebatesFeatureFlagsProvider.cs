/*
 * Returns rebates feature flag values as a dictionary from string to string.
 */
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers
{
    public interface IRebatesFeatureFlagsProvider
    {
        Dictionary<string, string> GetFeatureFlagValues();
    }
}
