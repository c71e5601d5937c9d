using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Shared.Validation;

namespace Shared.Extensions.Validation
{
    /// <summary>
    /// The project's FluentValidation rules, giving the message keys clients translate, and the
    /// step from a FluentValidation result to Shared.Validation messages.
    /// </summary>
    public static class FluentValidationExtensions
    {
        /// <summary>
        /// Fails on null and on a blank string, with "REQUIRED_PROPERTY".
        /// </summary>
        public static IRuleBuilderOptions<T, TProperty> IsRequired<T, TProperty>(this IRuleBuilder<T, TProperty> builder)
        {
            return builder
                .Must(value => value != null && !(value is string text && string.IsNullOrWhiteSpace(text)))
                .WithMessage(MessageCode.REQUIRED_PROPERTY);
        }

        /// <summary>
        /// Fails when the string is longer than maxLength, with "MAX_LENGTH:{maxLength}". Null passes.
        /// </summary>
        public static IRuleBuilderOptions<T, string> HasMaxLength<T>(this IRuleBuilder<T, string> builder, int maxLength)
        {
            return builder.MaximumLength(maxLength).WithMessage("MAX_LENGTH:{MaxLength}");
        }

        /// <summary>
        /// Fails when the string does not match the regular expression, with "INVALID_VALUE". Null passes.
        /// </summary>
        public static IRuleBuilderOptions<T, string> MatchesWith<T>(this IRuleBuilder<T, string> builder, string pattern)
        {
            return builder.Matches(pattern).WithMessage(MessageCode.INVALID_VALUE);
        }

        /// <summary>
        /// Validates the model and returns one message a failure: the property and the message key;
        /// failures of warning severity as warnings.
        /// </summary>
        public static List<Message> ValidateAndReturnMessages<T>(this IValidator<T> validator, T model)
        {
            return validator.Validate(model).Errors
                .Select(error => new Message(error.PropertyName, error.ErrorMessage, error.Severity == Severity.Warning))
                .ToList();
        }
    }
}
