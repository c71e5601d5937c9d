using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Exceptions;

namespace Shared.Validation
{
    /// <summary>
    /// Validates a model's data annotations, and any further rules given, and throws a
    /// NotValidException holding every message when one fails.
    /// </summary>
    public static class ModelValidator
    {
        public static void PerformValidation<T>(T model, object id)
        {
            Throw(model, id, ValidationUtilities.GetValidationMessages(model));
        }

        public static void PerformValidation<T>(T model, Func<T, IEnumerable<Message>> validation)
        {
            Throw(model, null, ValidationUtilities.GetValidationMessages(model).Concat(validation(model)).ToList());
        }

        private static void Throw<T>(T model, object id, List<Message> messages)
        {
            if (messages.Any())
            {
                throw new NotValidException(typeof(T).Name, id?.ToString(), messages);
            }
        }
    }
}
