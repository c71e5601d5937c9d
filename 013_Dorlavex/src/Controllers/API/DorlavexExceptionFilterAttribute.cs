/*
 * Turns an exception thrown by a Web API action into the HTTP response, checking the exception
 * kind in a fixed order. Response exceptions go to the base filter, and shared-library and
 * HTTP-error exceptions are mapped to their own responses. Cancelled requests are logged at debug
 * level, and anything else is logged locally and to the master error log before a 500 response is
 * built.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web.Http;
using System.Web.Http.Dependencies;
using System.Web.Http.Filters;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Models;
using Dorlavex.Models.Helpers;
using Dorlavex.Models.Master;
using Dorlavex.Models.Validators;
using Shared.Web.Exceptions;

namespace Dorlavex.Controllers.API
{
    public sealed class DorlavexExceptionFilterAttribute : ExceptionFilterAttribute
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            // HttpResponseException already carries its own response, so it is handed to the base
            // handling untouched.
            if (actionExecutedContext.Exception is HttpResponseException)
            {
                base.OnException(actionExecutedContext);
                return;
            }

            if (actionExecutedContext.Exception is Shared.Exceptions.SharedException)
            {
                var exception = actionExecutedContext.Exception as Shared.Exceptions.SharedException;

                // The mapper picks the status and body for a SharedException, and nothing is
                // logged on this path.
                actionExecutedContext.Response =
                    ExceptionToResponseMapper.MapToResponse(exception, actionExecutedContext);

                return;
            }

            if (actionExecutedContext.Exception is HttpErrorException) {
                var exception = actionExecutedContext.Exception as HttpErrorException;

                // The status code comes from the exception's own ErrorCode, and this path does no
                // logging either.
                actionExecutedContext.Response = actionExecutedContext.Request.CreateErrorResponse(exception.ErrorCode, exception);
                return;
            }

            var owin = actionExecutedContext.Request.GetOwinContext();
            // A client that dropped the request still gets a 500, but the exception is logged at
            // debug level only and never reaches the master error log.
            if (owin?.Request.CallCancelled.IsCancellationRequested == true)
            {
                Logger.Debug(actionExecutedContext.Exception, "Request {pathAndQuery} was cancelled.", actionExecutedContext.Request.RequestUri.PathAndQuery);
                actionExecutedContext.Response = actionExecutedContext.Request.CreateErrorResponse(
                    HttpStatusCode.InternalServerError,
                    actionExecutedContext.Exception);
                return;
            }

            Logger.Error(actionExecutedContext.Exception, "Uncaught exception for route {Route}", actionExecutedContext.Request.GetRouteData()?.Route?.RouteTemplate);

            try
            {
                // A failure while writing to the master store is caught and logged locally, so the
                // 500 response below is still produced.
                var context = AppContext.GetOrCreateFromCurrentHttpContext();

                context.Master.LogErrorLogger.LogException(actionExecutedContext.Exception);
            }
            catch (Exception loggingException)
            {
                Logger.Error(loggingException, "Logging to DorlavexMaster failed.");
            }

            // Pass any other exceptions on:
            actionExecutedContext.Response = actionExecutedContext.Request.CreateErrorResponse(
                HttpStatusCode.InternalServerError,
                actionExecutedContext.Exception);
        }
    }
}
