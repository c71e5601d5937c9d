using System.Collections.Generic;
using System.Linq;
using System.Net;
using Shared.Validation;

namespace Shared.Exceptions
{
    /// <summary>
    /// Validation failed. The reports say which objects failed and why; they are the response body.
    /// </summary>
    public class NotValidException : SharedException
    {
        public NotValidException(Report report)
            : this(new[] { report })
        {
        }

        public NotValidException(IEnumerable<Report> reports)
            : this(reports?.ToList() ?? new List<Report>())
        {
        }

        /// <summary>
        /// One report for type and id with one message; errorKey and errorCode name the message
        /// key when no message is given. With nothing given there is no report at all.
        /// </summary>
        public NotValidException(string type = null, string id = null, string message = null, string errorKey = null, string errorCode = null)
            : this(CreateReports(type, id, message ?? errorKey ?? errorCode))
        {
        }

        public NotValidException(string type, string id, IEnumerable<Message> messages)
            : this(new Report(type, id, messages))
        {
        }

        private NotValidException(List<Report> reports)
            : base(HttpStatusCode.BadRequest, reports.Count == 0 ? "Not valid." : "Not valid: " + string.Join(" | ", reports))
        {
            Reports = reports;
        }

        public List<Report> Reports { get; }

        /// <summary>
        /// The first report, or null when there is none.
        /// </summary>
        public Report Report => Reports.FirstOrDefault();

        protected override object ResponseBody => Reports;

        private static List<Report> CreateReports(string type, string id, string message)
        {
            return type == null && id == null && message == null
                ? new List<Report>()
                : new List<Report> { new Report(type, id, new Message(message)) };
        }
    }
}
