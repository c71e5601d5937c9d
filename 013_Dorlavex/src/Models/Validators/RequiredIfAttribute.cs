using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Models.Validators
{
    /// <summary>
    /// Validation attribute that forces the source property to be not-null and not its default value if the dependentProperty either passed is present and its value is not null and not initial.
    /// Desired value can be passed optionally to make the required condition more specific.
    /// </summary>
    public class RequiredIfAttribute : RequiredAttribute
    {
        private string PropertyName { get; set; }
        private object DesiredValue { get; set; }

        public RequiredIfAttribute(string propertyPresent, object desiredValue = null)
        {
            this.PropertyName = propertyPresent;
            this.DesiredValue = desiredValue;
        }

        protected override ValidationResult IsValid(object value, ValidationContext context)
        {
            // A missing or unknown dependent property name turns the rule off instead of throwing.
            if (string.IsNullOrWhiteSpace(PropertyName))
            {
                return ValidationResult.Success;
            }
            object ctx = context.ObjectInstance;
            var propertyInfo = ctx.GetType().GetProperty(PropertyName);
            if (propertyInfo == null)
            {
                return ValidationResult.Success;
            }
            Type propType = propertyInfo.PropertyType;
            //if its value type and doesn't have parameterless const it will fail
            object target = propType.IsValueType ? Activator.CreateInstance(propType) : null;
            object dependent = propertyInfo.GetValue(ctx, null);
            if (!Equals(dependent, target))
            {
                // The desired value is compared by string form, so 1 and "1" match.
                if (DesiredValue == null || dependent.ToString() == DesiredValue.ToString())
                {
                    return base.IsValid(value, context);
                }
            }
            return ValidationResult.Success;
        }
    }
}
