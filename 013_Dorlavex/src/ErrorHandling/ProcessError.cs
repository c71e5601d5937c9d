/*
 * Turns an unhandled exception and its HTTP context into a status code and a user-facing message
 * for an error page. The constructor runs the classification at once, so StatusCode and Message
 * are final after construction. The code starts from 500 and a generic localised message and
 * overrides them from the exception. It also unwraps an HttpException that carries a
 * SharedException as its inner exception, which is the shape SharedExceptionFilter produces.
 */
using System;
using System.Web;
using Dorlavex.MultiLingual.LanguageResources;
using Shared.Exceptions;
using Shared.Web.Extensions;

namespace Dorlavex.ErrorHandling
{
    public class ProcessError
    {
        public HttpContextBase Context { get; }
        public Exception Exception { get; }

        /// <summary>
        /// True only when the context's subdomain is exactly "localhost", compared with ordinal
        /// string equality.
        /// </summary>
        public bool IsLocalhost => Context.Subdomain() == "localhost";
        public bool IsNotFoundError => StatusCode == 404;
        public string Url => Context.Request.Url?.ToString();
        public string Browser => Context.Request.Browser.Browser;

        public int StatusCode { get; private set; } = 500;

        /// <summary>
        /// Stays as the generic localised text only when there is no exception or it has no
        /// message.
        /// </summary>
        public string Message { get; private set; } = Language.AnErrorHasOccurredPleaseTryAgain;

        public ProcessError(HttpContextBase httpContextBase, Exception lastError)
        {
            Context = httpContextBase;
            Exception = lastError;

            // Must follow the two assignments, because classification reads Exception and Context
            // is used by the derived properties.
            ProcessException();
        }

        private void ProcessException()
        {
            // The exception's own text is the default message. It survives, for example, for an
            // HttpException with code 403 and no shared inner exception, which also keeps status
            // 500.
            if (Exception?.Message != null) Message = Exception.Message;

            if (Exception is HttpException httpException)
            {
                // An inner SharedException takes priority over the outer HTTP code, so its own
                // status code and message win.
                if (httpException.InnerException is SharedException sharedException)
                {
                    ProcessSharedException(sharedException);
                    return;
                }

                if (httpException.GetHttpCode() == 404)
                {
                    StatusCode = 404;
                    Message = Language.PageNotFound;
                    return;
                }
            }

            if (Exception is SharedException exception) ProcessSharedException(exception);
        }

        private void ProcessSharedException(SharedException sharedException)
        {
            // A NotFoundException without a Type falls through to the ExceptionResponse status
            // code below.
            if (sharedException is NotFoundException notFoundEx && notFoundEx.Type != null)
            {
                Message = string.Format(Language.NOT_FOUND, notFoundEx.Type.Name);
                StatusCode = 404;
                return;
            }

            var sharedStatusCode = sharedException.ExceptionResponse?.StatusCode;
            // When ExceptionResponse or its status code is null, StatusCode keeps its previous
            // value, normally 500.
            if (sharedStatusCode.HasValue) StatusCode = (int) sharedStatusCode.Value;
        }
    }
}
