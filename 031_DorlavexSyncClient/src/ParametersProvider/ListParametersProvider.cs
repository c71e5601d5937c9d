/*
 * Supplies parameters from a settable list and returns a read-only copy on each GetParameters
 * call.
 */
using System.Collections.Generic;

namespace Dorlavex.Sync.Client.ParametersProvider
{
    public class ListParametersProvider : AbstractParametersProvider
    {
        public ListParametersProvider()
        {
        }

        public ListParametersProvider(IList<Parameter> parameters)
        {
            Parameters = parameters;
        }

        /// <summary>
        /// Changing the list after use requires Invalidate, because the base class caches names and
        /// values.
        /// </summary>
        public IList<Parameter> Parameters { get; set; }

        public override IReadOnlyList<IParameter> GetParameters()
        {
            return new List<IParameter>(Parameters).AsReadOnly();
        }
    }
}
