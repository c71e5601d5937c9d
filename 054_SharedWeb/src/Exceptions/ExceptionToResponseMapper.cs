/*
 * Turns a SharedException into a Web API response carrying its ExceptionResponse status code. The
 * body is attached only when ResponseBody is non-null, so a null body gives an empty response with
 * that status.
 */
using Shared.Exceptions;
using System.Net.Http;
using System.Web.Http.Filters;

namespace Shared.Web.Exceptions
{
    public static class ExceptionToResponseMapper
    {
        public static HttpResponseMessage MapToResponse(SharedException exception, HttpActionExecutedContext actionContext)
        {
            var exceptionResponse = exception.ExceptionResponse;
            return exception.ExceptionResponse.ResponseBody == null
                ? actionContext.Request.CreateResponse(exceptionResponse.StatusCode)
                : actionContext.Request.CreateResponse(exceptionResponse.StatusCode, exceptionResponse.ResponseBody);
        }
    }
}
