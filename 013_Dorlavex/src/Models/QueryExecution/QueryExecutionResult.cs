/*
 * Holds the outcome of running a query: the engine used, a payload object and a success flag.
 * Instances come only from Failed or Success, because every setter is private. The payload can be
 * sent to MVC as JSON with the standard serializer settings or as plain content.
 */
using System.Web.Mvc;

using Dorlavex.Json;

using Shared.Web;

namespace Dorlavex.Models.QueryExecution
{
    public class QueryExecutionResult
    {
        public QueryEngine Engine { get; private set; }
        public object Result { get; private set; }
        public bool Succeeded { get; private set; }

        public static QueryExecutionResult Failed(object result, QueryEngine engine)
        {
            return new QueryExecutionResult
            {
                Result = result,
                Succeeded = false,
                Engine = engine
            };
        }

        public static QueryExecutionResult Success(object result, QueryEngine engine)
        {
            return new QueryExecutionResult
            {
                Result = result,
                Succeeded = true,
                Engine = engine
            };
        }

        public ActionResult ToMvcResult()
        {
            return JsonNetResult.JsonWithSettings(Result, StandardJsonSerializerSettings.Settings);
        }

        /// <summary>
        /// The "as" cast gives null for any payload that is not a string, so only string payloads
        /// produce content.
        /// </summary>
        public ActionResult ToMvcStringResult()
        {
            //A string result needs to be returned not as a JSON string but as a regular string
            return new ContentResult { Content = Result as string };
        }
    }
}
