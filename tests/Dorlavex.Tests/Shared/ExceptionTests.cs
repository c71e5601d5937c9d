/*
 * Checks the shared exception types: the HTTP status of each SharedException, NotValidException's
 * reports as the response body, NotFoundException's type and message, and how
 * BulkOperationException turns each failed item into a report.
 */
using System;
using System.Linq;
using System.Net;
using Shared.Exceptions;
using Shared.Validation;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class ExceptionTests
    {
        /// <summary>
        /// NotValidException and BulkOperationException both map to BadRequest, as
        /// BadRequestException does.
        /// </summary>
        public static TheoryData<SharedException, HttpStatusCode> StatusCodes => new TheoryData<SharedException, HttpStatusCode>
        {
            { new NotFoundException(typeof(Report), "7"), HttpStatusCode.NotFound },
            { new NotValidException("Dashboard", "3", "NOT_UNIQUE"), HttpStatusCode.BadRequest },
            { new NotAuthorisedException(), HttpStatusCode.Forbidden },
            { new NotAuthenticatedException(), HttpStatusCode.Unauthorized },
            { new BadRequestException("bad"), HttpStatusCode.BadRequest },
            { new BulkOperationException(), HttpStatusCode.BadRequest },
        };

        [Theory]
        [MemberData(nameof(StatusCodes))]
        public void Each_exception_answers_with_its_status(SharedException exception, HttpStatusCode expected)
        {
            Assert.Equal(expected, exception.ExceptionResponse.StatusCode);
        }

        [Fact]
        public void Not_valid_carries_its_reports_as_the_response_body()
        {
            var ex = new NotValidException(nameof(Report), errorCode: "MISSING_REQUEST_BODY");
            var report = Assert.Single(ex.Reports);
            Assert.Equal("Report", report.Type);
            Assert.Equal("MISSING_REQUEST_BODY", report.Messages.Single().Value);
            // The response body is the Reports list itself, the same instance.
            Assert.Same(ex.Reports, ex.ExceptionResponse.ResponseBody);
            // With no arguments there are no reports.
            Assert.Empty(new NotValidException().Reports);
        }

        [Fact]
        public void Not_found_names_the_type_and_id()
        {
            var ex = new NotFoundException(typeof(Report), "3, 7");
            Assert.Equal(typeof(Report), ex.Type);
            // The id is a free string, here two ids joined, and it appears in the message.
            Assert.Contains("3, 7", ex.Message);
        }

        [Fact]
        public void Bulk_operation_reports_one_failed_item_each_with_its_messages()
        {
            var bulk = new BulkOperationException();
            // The report name is the last argument when one is given, and the item id, 2, when it
            // is null. A NotValidException passes on its own messages, while any other exception's
            // message becomes the single message value.
            bulk.Add(new NotValidException(new Report("Item", "1", new Message("Name", "NOT_UNIQUE"))), "Item", "1", "Sales");
            bulk.Add(new InvalidOperationException("boom"), "Item", "2", null);

            Assert.Equal(new[] { "Sales", "2" }, bulk.Reports.Select(r => r.Name));
            Assert.Equal("NOT_UNIQUE", bulk.Reports[0].Messages.Single().Value);
            Assert.Equal("boom", bulk.Reports[1].Messages.Single().Value);
        }
    }
}
