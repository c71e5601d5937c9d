/*
 * Validates a column type code string by its first letter. B and F must stand alone. U and T may
 * carry a length suffix, and N may carry a decimal-places suffix. A code starting with D is
 * accepted only when Utilities.GetDateFormatsForDataType yields at least one format. Null passes,
 * while a non-string value or any other leading letter fails. Each failure goes through
 * FailureResult, which builds an INVALID_VALUE message naming the code and, when a context exists,
 * the member that failed.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Dorlavex.Sync.CrossRuntime;

namespace Dorlavex.Sync.Server.Item.Columns
{
    public sealed class SyncDataTypeAttribute : ValidationAttribute
    {
        private const int MAX_UNICODE_SIZE = 4000;
        private const int MAX_TEXT_SIZE = 8000;
        private const int MAX_DECIMAL_PLACES = 6;

        protected override ValidationResult IsValid(object obj, ValidationContext validationContext)
        {
            if (obj == null)
            {
                return ValidationResult.Success;
            }

            if (!(obj is string dataType))
            {
                return FailureResult(obj.ToString(), validationContext);
            }

            // The prefix match lets codes like "BX" through this test, so the length check is what
            // rejects them.
            if (dataType.StartsWith("B") || dataType.StartsWith("F"))
            {
                if (dataType.Length != 1)
                {
                    return FailureResult(dataType, validationContext);
                }
            }
            else if (dataType.StartsWith("U"))
            {
                // A bare "U" and the fixed "UI" pass. Any other suffix must parse to a length of 1
                // to 4000, so "U255" passes while "U0", "U4001" and "UX" fail.
                if (dataType.Length != 1 && dataType != "UI")
                {
                    int length;
                    if (!int.TryParse(dataType.Substring(1), out length) || length < 1 || length > MAX_UNICODE_SIZE)
                    {
                        return FailureResult(dataType, validationContext);
                    }
                }
            }
            else if (dataType.StartsWith("T"))
            {
                // A bare "T" passes; otherwise the suffix must be a length of 1 to 8000.
                if (dataType.Length != 1)
                {
                    int length;
                    if (!int.TryParse(dataType.Substring(1), out length) || length < 1 || length > MAX_TEXT_SIZE)
                    {
                        return FailureResult(dataType, validationContext);
                    }
                }
            }
            else if (dataType.StartsWith("N"))
            {
                // A bare "N" and the fixed "NB" pass. Any other suffix is a count of decimal
                // places from 0 to 6, so "N2" passes and "N7" fails.
                if (dataType.Length != 1 && dataType != "NB")
                {
                    int decimalPlaces;
                    if (!int.TryParse(dataType.Substring(1), out decimalPlaces) || decimalPlaces < 0 || decimalPlaces > MAX_DECIMAL_PLACES)
                    {
                        return FailureResult(dataType, validationContext);
                    }
                }
            }
            else if (dataType.StartsWith("D"))
            {
                // Date codes have no fixed grammar here; a code is valid exactly when the shared
                // utility maps it to at least one date format.
                if (!Utilities.GetDateFormatsForDataType(dataType).Any())
                {
                    return FailureResult(dataType, validationContext);
                }
            }
            else
            {
                return FailureResult(dataType, validationContext);
            }

            return ValidationResult.Success;
        }

        private static ValidationResult FailureResult(string dataType, ValidationContext validationContext)
        {
            var errorMessage = $"INVALID_VALUE:{dataType}";

            // Without a context there is no member name, so the result carries the message alone.
            return validationContext == null ?
                new ValidationResult(errorMessage) :
                new ValidationResult(errorMessage, new List<string> { validationContext.MemberName });
        }
    }
}
