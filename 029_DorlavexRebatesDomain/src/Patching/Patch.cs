/*
 * Holds a prepared list of property changes for type T and applies them one by one to a target, in
 * the order the factory built them; the same patch can be applied to several targets.
 */
using System.Collections.Generic;

namespace Dorlavex.Rebates.Domain.Patching
{
    public class Patch<T>
    {
        private readonly List<PropertyChange> _propertyChanges;

        internal Patch(List<PropertyChange> propertyChanges)
        {
            _propertyChanges = propertyChanges;
        }
        
        public void Apply(T target)
        {
            foreach (var propertyChange in _propertyChanges)
            {
                propertyChange.Apply(target);
            }
        }
    }
}
