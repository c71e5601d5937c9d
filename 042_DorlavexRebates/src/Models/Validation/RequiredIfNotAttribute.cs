using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace Dorlavex.Rebates.Models.Validation
{
     /// <summary>
    /// Validation attribute for properties that are required only if another property has any value other than the listed ones given
    /// </summary>
    public sealed class RequiredIfNotAttribute : RequiredAttribute
    {
        /// <summary>
        /// Name of the property we test against
        /// </summary>
        public string PropertyName { get; }

        /// <summary>
        /// Value any of the propertys need to match for the required property to not to become required
        /// </summary>
        public object[] ApplicablePropertyValues { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RequiredIfNotAttribute" /> class.
        /// </summary>
        /// <param name="propertyName">Name of the property we test for.</param>
        /// <param name="applicablePropertyValues">The property values that the property needs to have <i>not</i> to have this property required</param>
        public RequiredIfNotAttribute(string propertyName, params object[] applicablePropertyValues)
        {
            this.PropertyName = propertyName;
            this.ApplicablePropertyValues = applicablePropertyValues;
        }

        /// <summary>
        /// Determines whether the specified value is valid.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="validationContext">The validation context.</param>
        /// <returns></returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Read by reflection on each validation; an unknown property name throws.
            var comparedValue = validationContext.ObjectType.GetProperty(PropertyName).GetValue(validationContext.ObjectInstance);
            // A null compared value matches only a listed null; otherwise the
            // field is required. With no listed values, Any is false and the field is always
            // required.
            if (this.ApplicablePropertyValues.Any(x => object.Equals(comparedValue, x)))
            {
                return ValidationResult.Success;
            }
            else
            {
                // For every value not listed, the ordinary required check applies.
                return base.IsValid(value, validationContext);
            }
        }
    }
}
