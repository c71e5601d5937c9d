/*
 * Exception that carries a validator which has already found its model invalid.
 */
using Dorlavex.Models.Validators;
using System;

namespace Dorlavex.Models.Validators
{
    public class ValidationException : Exception
    {
        public IValidator Validator { get; private set; }
        public ValidationException(IValidator validator)
        {
            // IsValid() must return false. A null validator, a null result or true all throw
            // ArgumentException.
            if (validator == null || (!validator.IsValid().HasValue || validator.IsValid().Value))
                throw new ArgumentException();
            Validator = validator;
        }
    }

}
