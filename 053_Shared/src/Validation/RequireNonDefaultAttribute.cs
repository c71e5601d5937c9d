using System;
using System.ComponentModel.DataAnnotations;

namespace Shared.Validation
{
    /// <summary>
    /// [Required] for value types: fails when the value is null or its type's default (an empty
    /// Guid, DateTimeOffset.MinValue, 0...), which [Required] lets through.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public class RequireNonDefaultAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {
            if (value == null)
            {
                return false;
            }

            var type = value.GetType();
            return !type.IsValueType || !value.Equals(Activator.CreateInstance(type));
        }
    }
}
