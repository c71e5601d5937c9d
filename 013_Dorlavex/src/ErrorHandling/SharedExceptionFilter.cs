/*
 * Rewraps a SharedException thrown in an MVC action as an HttpException that carries its status
 * code and message, with the original kept as the inner exception. Other exceptions pass through
 * unchanged, and ExceptionHandled is not set.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Shared.Exceptions;

namespace Dorlavex.ErrorHandling
{
    public class SharedExceptionFilter : IExceptionFilter
    {
        public void OnException(ExceptionContext filterContext)
        {
            if (filterContext == null)
                return;

            if (filterContext.Exception is SharedException sharedException)
            {
                var httpExceptionResponse = sharedException.ExceptionResponse;
                filterContext.Exception = new HttpException((int) httpExceptionResponse.StatusCode, sharedException.Message, filterContext.Exception);
            }
        }
    }
}
