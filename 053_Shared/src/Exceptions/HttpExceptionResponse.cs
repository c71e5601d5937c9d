using System.Net;

namespace Shared.Exceptions
{
    /// <summary>
    /// What a web endpoint answers for a <see cref="SharedException"/>: the status code and an
    /// optional body (null sends the status alone).
    /// </summary>
    public class HttpExceptionResponse
    {
        public HttpExceptionResponse(HttpStatusCode statusCode, object responseBody = null)
        {
            StatusCode = statusCode;
            ResponseBody = responseBody;
        }

        public HttpStatusCode StatusCode { get; }
        public object ResponseBody { get; }
    }
}
