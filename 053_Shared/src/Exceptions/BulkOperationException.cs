using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Shared.Validation;

namespace Shared.Exceptions
{
    /// <summary>
    /// Some items of a bulk operation failed. One report per failed item, with the counts of items
    /// that passed and failed. Callers throw it only when Reports is not empty.
    /// </summary>
    public class BulkOperationException : SharedException
    {
        public BulkOperationException()
            : this(new List<Report>(), 0, 0)
        {
        }

        public BulkOperationException(IEnumerable<Report> reports, int passCount, int failCount)
            : base(HttpStatusCode.BadRequest, "The bulk operation failed for some items.")
        {
            Reports = reports?.ToList() ?? new List<Report>();
            PassCount = passCount;
            FailCount = failCount;
        }

        public List<Report> Reports { get; }
        public int PassCount { get; set; }
        public int FailCount { get; set; }

        /// <summary>
        /// Records one failed item. The report is named by identifier, or by id when there is no
        /// identifier. A NotValidException gives its own messages; any other exception its message.
        /// </summary>
        public void Add(Exception exception, string type, string id, string identifier = null)
        {
            var messages = exception is NotValidException notValid
                ? notValid.Reports.SelectMany(r => r.Messages).ToList()
                : new List<Message> { new Message(exception?.Message) };

            Reports.Add(new Report(type, identifier ?? id, messages));
        }

        public override string Message => $"{base.Message} Passed: {PassCount}, failed: {FailCount}. {string.Join(" | ", Reports)}";

        protected override object ResponseBody => new { PassCount, FailCount, Reports };
    }
}
