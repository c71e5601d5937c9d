using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Shared.Validation
{
    public static class ValidationUtilities
    {
        /// <summary>
        /// Validates every data-annotation attribute of the object (not only [Required]). Each
        /// failure becomes one message whose property is the member names joined, e.g.
        /// "Start, End". A null object gives no messages.
        /// </summary>
        public static List<Message> GetValidationMessages<T>(T obj)
        {
            var messages = new List<Message>();
            if (obj == null)
            {
                return messages;
            }

            var context = new ValidationContext(obj, null, null);
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(obj, context, results, true);

            foreach (var result in results)
            {
                messages.Add(new Message(string.Join(", ", result.MemberNames), result.ErrorMessage));
            }

            return messages;
        }

        /// <summary>
        /// True when any value equals the given one, ignoring case. Null values never match.
        /// </summary>
        public static bool CaseInsensitiveContains(IEnumerable<string> values, string value)
        {
            return values != null && value != null && values.Any(v => string.Equals(v, value, StringComparison.OrdinalIgnoreCase));
        }
    }
}
