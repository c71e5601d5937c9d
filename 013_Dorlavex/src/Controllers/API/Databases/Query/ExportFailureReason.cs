/*
 * Decides which export exceptions may be described to the user. Out-of-memory, export timeout and
 * validation failures yield a message; anything else yields null, so the caller falls back to a
 * generic error.
 */
using Dorlavex.Controllers.Exceptions;
using Dorlavex.MultiLingual.LanguageResources;
using Shared.Exceptions;
using System;

namespace Dorlavex.Controllers.API.Databases.Query
{
    public static class ExportFailureReason
    {
        public static string GetQueryRelatedExportFailureReason(Exception exception)
        {
            bool exceptionIsOutOfMemory = exception is OutOfMemoryException;
            bool exceptionIsTimeout = exception is ExportTimeoutException;
            bool exceptionIsValidErrorWorthReporting = exception is NotValidException;

            bool shouldReportErrorToUser = exceptionIsOutOfMemory || exceptionIsTimeout || exceptionIsValidErrorWorthReporting;

            if (shouldReportErrorToUser)
            {
                // Out-of-memory gets a localised "data set too large" message. The other two pass
                // their own Message through.
                return exceptionIsOutOfMemory ? Language.TheDataSetWasTooLargeToExportPleaseTryAgainWithAReducedDataSet : exception.Message;
            }

            return null;
        }
    }
}
