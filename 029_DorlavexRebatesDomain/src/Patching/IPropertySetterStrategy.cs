namespace Dorlavex.Rebates.Domain.Patching
{
    /// <summary>
    /// Assigns a value to one property of a target object.
    /// </summary>
    public interface IPropertySetterStrategy
    {
        void Apply(object target, object value);
    }
}
