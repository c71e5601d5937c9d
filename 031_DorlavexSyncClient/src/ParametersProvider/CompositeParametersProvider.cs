using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Sync.Client.ParametersProvider
{
    /// <summary>
    /// Merges providers in order, where providers passed later take priority over earlier ones.
    /// </summary>
    public class CompositeParametersProvider : AbstractParametersProvider
    {
        public CompositeParametersProvider(params IParametersProvider[] providers) {

            foreach (var provider in providers)
            {
                ParameterProviders.Add(ParameterProviders.Count, provider);
            }
        }

        public Dictionary<int, IParametersProvider> ParameterProviders { get; } = new Dictionary<int, IParametersProvider>();

        public override IReadOnlyList<IParameter> GetParameters()
        {
            var parameters = new Dictionary<string, IParameter>(StringComparer.InvariantCultureIgnoreCase);

            // add parameters starting with the one that has highest index first
            // do this because parameter definitions can override each other and the
            // last added instance is used, as we have override parameters areas we need
            // override parameters from specific to more the generic, e.g. data item scope parameter
            // definition overrides settings scope parameter definition.
            foreach (var currentIndex in ParameterProviders.Keys.OrderByDescending(key => key))
            {
                foreach (var param in ParameterProviders[currentIndex].GetParameters())
                {
                    var paramName = param.Name;
                    // A parameter stays masked if any provider defining it masks it, even when a
                    // later one overrides it unmasked.
                    var shouldMask = parameters.ValueOrDefault(paramName)?.IsMasked ?? false;
                    // Cloning keeps the mask flag change out of the source provider's parameter
                    // objects.
                    var paramClone = param.Clone();
                    paramClone.IsMasked = paramClone.IsMasked || shouldMask;
                    parameters[param.Name] = paramClone;
                }
            }

            return parameters.Values.ToList().AsReadOnly();
        }
    }
}
