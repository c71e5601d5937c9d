/*
 * Leaves input text unchanged, reports an empty parameter list and has no caches to invalidate.
 */
using System.Collections.Generic;

namespace Dorlavex.Sync.Client.ParametersProvider
{
    public class NoOpParametersProvider : IParametersProvider
    {
        public string ApplyParameters(string input, bool includeMaskedParams = true)
        {
            return input;
        }

        public IReadOnlyList<IParameter> GetParameters()
        {
            return new List<IParameter>().AsReadOnly();
        }

        public void Invalidate()
        {
        }
    }
}
