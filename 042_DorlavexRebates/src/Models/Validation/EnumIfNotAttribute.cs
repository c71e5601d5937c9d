using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace Dorlavex.Rebates.Models.Validation
{
    /// <summary>
    /// Validation attribute to call EnumDataType if value does not match...
    /// </summary>
    public sealed class EnumIfNotAttribute : ValidationAttribute
    {
        /// <summary>
        /// Gets the enum type.
        /// </summary>
        /// <value>
        /// The enum type.
        /// </value>
        public Type EnumType { get; }

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        /// <value>
        /// The name of the property.
        /// </value>
        public string PropertyName { get; }

        /// <summary>
        /// Gets the value of the property.
        /// </summary>
        /// <value>
        /// The value of the property.
        /// </value>
        public object[] ApplicablePropertyValues { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumIfNotAttribute" /> class.
        /// </summary>
        /// <param name="enumType">Type of the enum.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="applicablePropertyValues">The value of the property.</param>
        /// <exception cref="System.ArgumentException">Property is not an enum. - enumType</exception>
        public EnumIfNotAttribute(Type enumType, string propertyName, params object[] applicablePropertyValues)
            : base(enumType.Name)
        {
            // Checked up front because EnumDataTypeAttribute needs an enum type to judge values; a
            // non-enum would otherwise surface only at validation time.
            if (!enumType.IsEnum)
            {
                throw new ArgumentException("Property is not an enum.", nameof(enumType));
            }

            this.EnumType = enumType;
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
            // Read by reflection on every call; an unknown property name throws here.
            var comparedValue = validationContext.ObjectType.GetProperty(PropertyName).GetValue(validationContext.ObjectInstance);
            // Equals is called on the compared value, so a null property value throws rather than
            // being treated as not matching. Comparison is by Equals, so an enum member and its
            // underlying integer do not match each other.
            if (ApplicablePropertyValues.Any(x => comparedValue.Equals(x)))
            {
                // Listed values exempt the property from the enum check, so any value, even an
                // undefined one, passes.
                return ValidationResult.Success;
            }

            // A fresh EnumDataTypeAttribute carries over this attribute's message settings so the
            // failure text matches what was configured here.
            var validator = new EnumDataTypeAttribute(this.EnumType)
            {
                ErrorMessage = ErrorMessage,
                ErrorMessageResourceName = ErrorMessageResourceName,
                ErrorMessageResourceType = ErrorMessageResourceType,
            };

            // EnumDataTypeAttribute treats null as valid, so an empty value passes unless another
            // attribute requires it.
            if (validator.IsValid(value))
            {
                return ValidationResult.Success;
            }

            // The member name is the display name, which is what the error is attached to.
            return new ValidationResult(
                FormatErrorMessage(validationContext.DisplayName),
                new[] { validationContext.DisplayName });
        }
    }
}
