using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Dorlavex.Rebates.Models.Validation
{
    /// <summary>
    /// Validation attribute to check that one boolean property shows another one.
    /// </summary>
    public sealed class BooleanIfBooleanAttribute : RangeAttribute
    {
        /// <summary>
        /// The property to check for.
        /// </summary>
        public string BooleanPropertyName { get; private set; }

        /// <summary>
        /// The required value
        /// </summary>
        public bool RequiredValue { get; private set; }

        /// <summary>
        /// The value of the boolean that means the showIfBooleanPropertyName should be shown. Defaults to true.
        /// </summary>
        public bool TestValue { get; private set; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanIfBooleanAttribute" /> class.
        /// </summary>
        /// <param name="booleanPropertyName">Name of the boolean property we test for</param>
        /// <param name="testValue">The test value.</param>
        /// <param name="requiredValue">The required value.</param>
        public BooleanIfBooleanAttribute(string booleanPropertyName, bool testValue = true, bool requiredValue = true)
            : base(typeof(bool), requiredValue.ToString(), requiredValue.ToString())
        {
            // The base RangeAttribute is built with the required value as both minimum and
            // maximum, so once validation is triggered only that exact boolean passes.
            this.BooleanPropertyName = booleanPropertyName;
            this.TestValue = testValue;
            this.RequiredValue = requiredValue;
        }

        /// <summary>
        /// Determines whether the specified value is valid.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="validationContext">The validation context.</param>
        /// <returns></returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The property is read by reflection and unboxed to bool; a missing name or a nullable
            // boolean holding null throws here rather than failing validation.
            var triggersValidation = (bool)validationContext.ObjectType.GetProperty(BooleanPropertyName).GetValue(validationContext.ObjectInstance);
            // When the other property does not equal TestValue the range check is skipped
            // entirely, so any value is accepted.
            if (triggersValidation != this.TestValue)
            {
                return ValidationResult.Success;
            }

            // Reached only when the trigger matches; the range check then requires the value to
            // equal RequiredValue.
            return base.IsValid(value, validationContext);
        }
    }
}
