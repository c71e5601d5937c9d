/*
 * Response body that pairs an overall error code with per-field errors, each naming a field and
 * its own code; LegacyExceptionFilterAttribute fills it from an InvalidRequestException.
 */
using Dorlavex.Constants;
using System.Collections.Generic;

namespace Dorlavex.Controllers.API
{
    public class ErrorResponse
    {
        public ErrorResponse()
        {
            // Starts as an empty list so callers can AddRange field errors without a null check.
            this.FieldErrors = new List<FieldError>();
        }

        public ErrorCodes ErrorCode { get; set; }

        public List<FieldError> FieldErrors { get; set; }

        public class FieldError
        {
            public FieldError()
            {
            }

            public FieldError(ErrorCodes errorCode, string field)
            {
                this.ErrorCode = errorCode;
                this.Field = field;
            }

            public ErrorCodes ErrorCode { get; set; }

            public string Field { get; set; }
        }
    }
}
