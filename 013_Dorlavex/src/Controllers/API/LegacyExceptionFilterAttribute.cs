/*
 * Maps exceptions thrown by legacy API actions to HTTP responses, checking types in order and
 * stopping at the first match. HttpResponseException goes to the base filter, SharedException goes
 * through ExceptionToResponseMapper, InvalidRequestException becomes a JSON ErrorResponse and
 * ValidationException becomes a 400 with a validation report. A cancelled request is logged at
 * debug level and answered 500. Anything else is written to the master error log and answered 500,
 * and storage exceptions are also logged at error level.
 */
using NLog;
using Dorlavex.Master.AWS.S3;
using Dorlavex.Master.Contexts.Item.Storage;
using Dorlavex.Master.Contexts.SyncSource.Storage;
using Dorlavex.Models.Master;
using Dorlavex.Models.Validators;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Web.Exceptions;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web.Http;
using System.Web.Http.Filters;

namespace Dorlavex.Controllers.API
{
    public class LegacyExceptionFilterAttribute : ExceptionFilterAttribute
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public override void OnException(HttpActionExecutedContext context)
        {
            // An HttpResponseException already carries the response the action meant to send, so
            // this filter does not replace it.
            if (context.Exception is HttpResponseException)
            {
                base.OnException(context);
                return;
            }

            if (context.Exception is SharedException)
            {
                var sharedException = context.Exception as SharedException;
                context.Response = ExceptionToResponseMapper.MapToResponse(sharedException, context);
                return;
            }

            if (context.Exception is InvalidRequestException)
            {
                context.Response = CreateResponseFromInvalidRequestException(context);
                return;
            }

            if (context.Exception is ValidationException)
            {
                context.Response = CreateResponseFromWebApiValidationException(context);
                return;
            }

            // A request without an OWIN context counts as not cancelled. A cancelled call still
            // gets a 500, but it is logged only at debug level and never reaches the master
            // database log.
            if (context.Request.GetOwinContext()?.Request.CallCancelled.IsCancellationRequested ?? false)
            {
                Logger.Debug(context.Exception, "Request {pathAndQuery} was cancelled.", context.Request.RequestUri.PathAndQuery);

                context.Response = context.Request.CreateErrorResponse(HttpStatusCode.InternalServerError, context.Exception);
                return;
            }

            // Whenever any of these exceptions arises it should be logged at the error level, regardless of it being
            // logged into the DorlavexMaster database (which it will be) in order for it to appear in CloudWatch.
            if (context.Exception is S3AccessException
                || context.Exception is ItemStorageException
                || context.Exception is SourceStorageException)
            {
                Logger.Error(context.Exception);
            }

            // A failure while logging is caught so it cannot replace the original exception, and
            // the 500 response below is still set.
            try
            {
                //Log application side exceptions only
                using (var master = DorlavexMaster.Instance())
                {
                    master.LogError(master.User.Username, "Exception", context.Exception.GetMessage());
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Logging to DorlavexMaster failed.");
            }

            context.Response = context.Request.CreateErrorResponse(HttpStatusCode.InternalServerError, context.Exception);
        }

        private HttpResponseMessage CreateResponseFromInvalidRequestException(HttpActionExecutedContext context)
        {
            var exception = context.Exception as InvalidRequestException;
            var response = new ErrorResponse();
            // The bad-request code travels in the body while the HTTP status stays 200 OK, and the
            // body is always serialised as JSON.
            response.ErrorCode = Constants.ErrorCodes.HTTP_BAD_REQUEST;
            response.FieldErrors.AddRange(exception.FieldErrors);

            return context.Request.CreateResponse(HttpStatusCode.OK, response, new JsonMediaTypeFormatter());
        }

        private HttpResponseMessage CreateResponseFromWebApiValidationException(HttpActionExecutedContext context)
        {
            var exception = context.Exception as ValidationException;

            // Unlike the case above, this returns a real 400 status, with the validator's report
            // under an errors property.
            return context.Request.CreateResponse(
                HttpStatusCode.BadRequest,
                new { errors = exception.Validator.GetSerializableValidationReport() });
        }
    }
}
