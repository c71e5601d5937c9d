using System;

namespace Shared.Logging.Logger.ApplicationErrors
{
    /// <summary>
    /// Records application errors (e.g. in the LogError table). Each method returns the ID of the
    /// stored entry, or null when it could not be stored; none of them throws.
    /// </summary>
    public interface IApplicationErrorLogger
    {
        int? LogException(Exception exception, string type = "EXCEPTION", string url = null, string browser = null);
        int? LogError(string detail, string type = "ERROR", string url = null, string browser = null);
        int? Log(Exception exception, string additionalDetail, string url = null, string browser = null);
        int? Log(string detail, string type = "ERROR", string url = null, string browser = null);
        void Log(Exception exception, string additionalDetail);
    }
}
