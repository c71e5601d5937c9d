/*
 * Exception that carries a list of field errors out of request handling; the legacy exception
 * filter turns it into an ErrorResponse with a bad-request code. Both overloaded constructors
 * chain to the parameterless one so the list exists before they add to it.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Controllers.API
{
    public class InvalidRequestException : Exception
    {
        public InvalidRequestException()
        {
            this.FieldErrors = new List<ErrorResponse.FieldError>();
        }

        public InvalidRequestException(IEnumerable<ErrorResponse.FieldError> fieldErrors)
            : this()
        {
            this.FieldErrors.AddRange(fieldErrors);
        }

        public InvalidRequestException(Constants.ErrorCodes errorCode, string fieldName)
            : this()
        {
            this.FieldErrors.Add(new ErrorResponse.FieldError
                                     {
                                         ErrorCode = errorCode,
                                         Field = fieldName
                                     });
        }

        public List<ErrorResponse.FieldError> FieldErrors { get; set; }
    }
}
