/*
 * Sets one property by invoking its reflected set method on the target, with the value as the sole
 * argument; a null value for an int property sets 0.
 */
using System.Reflection;

namespace Dorlavex.Rebates.Domain.Patching
{
    public class SimpleValuePropertySetterStrategy : IPropertySetterStrategy
    {
        private readonly MethodInfo _propertySetMethod;

        public SimpleValuePropertySetterStrategy(MethodInfo propertySetMethod)
        {
            _propertySetMethod = propertySetMethod;
        }

        public void Apply(object target, object value)
        {
            _propertySetMethod.Invoke(target, new[] { value });
        }
    }
}
