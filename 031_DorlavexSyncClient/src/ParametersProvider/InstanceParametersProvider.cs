/*
 * Supplies the parameters of a wrapped IWithParameters instance and clears the base class caches
 * whenever the instance is replaced.
 */
using System.Collections.Generic;

namespace Dorlavex.Sync.Client.ParametersProvider
{
    public class InstanceParametersProvider : AbstractParametersProvider
    {
        private IWithParameters _Instance;

        public InstanceParametersProvider()
        {
        }

        public InstanceParametersProvider(IWithParameters instance)
        {
            Instance = instance;
        }

        public IWithParameters Instance
        {
            get {
                return _Instance;
            }
            set
            {
                // Invalidating makes later expansions rebuild from the new instance. After the
                // parameterless constructor, Instance is null until it is set.
                Invalidate();
                _Instance = value;
            }
        }

        public override IReadOnlyList<IParameter> GetParameters()
        {
            return Instance.Parameters.AsReadOnly();
        }
    }
}
