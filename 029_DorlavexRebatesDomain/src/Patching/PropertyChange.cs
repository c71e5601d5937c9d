/*
 * Pairs one setter strategy with the value to set, so a Patch can later apply the value by handing
 * the target to the strategy.
 */
namespace Dorlavex.Rebates.Domain.Patching
{
    public class PropertyChange
    {
        private readonly IPropertySetterStrategy _propertySetterStrategy;
        private readonly object _value;

        public PropertyChange(IPropertySetterStrategy propertySetterStrategy, object value)
        {
            _propertySetterStrategy = propertySetterStrategy;
            _value = value;
        }

        public void Apply(object target)
        {
            _propertySetterStrategy.Apply(target, _value);
        }
    }
}
