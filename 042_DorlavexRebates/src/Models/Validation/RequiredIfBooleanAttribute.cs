using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Dorlavex.Rebates.Models.Validation
{
    /// <summary>
    /// Validation attribute for properties that are required only if another boolean property is active
    /// </summary>
    public sealed class RequiredIfBooleanAttribute : RequiredAttribute
    {
        /// <summary>
        /// Name of the boolean property we test against
        /// </summary>
        public string BooleanPropertyName { get; private set; }

        /// <summary>
        /// Value the boolean property needs to have that the attribute is triggered
        /// </summary>
        public bool TestValue { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RequiredIfBooleanAttribute"/> class.
        /// </summary>
        /// <param name="booleanPropertyName">Name of the boolean property we test for</param>
        /// <param name="value">The value.</param>
        public RequiredIfBooleanAttribute(string booleanPropertyName, bool value = true)
        {
            this.BooleanPropertyName = booleanPropertyName;
            this.TestValue = value;
        }

        /// <summary>
        /// Determines whether the specified value is valid.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="validationContext">The validation context.</param>
        /// <returns></returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The trigger property must be a non-null bool; a missing name or a null nullable
            // boolean throws on this cast.
            var triggersValidation = (bool)validationContext.ObjectType.GetProperty(BooleanPropertyName).GetValue(validationContext.ObjectInstance);
            // Only when the trigger equals TestValue does the base required check run; with the
            // default true, the field is required while the flag is set.
            if (triggersValidation == this.TestValue)
            {
                return base.IsValid(value, validationContext);
            }

            // Any other trigger value makes the field optional, so null or empty passes.
            return ValidationResult.Success;
        }
    }
}
