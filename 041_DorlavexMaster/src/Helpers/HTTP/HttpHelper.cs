/*
 * Fetches JSON with an HTTP GET described by an ApiDataRequest and turns an array of objects in it
 * into rows of a DataTable shaped like a caller-supplied table. MakeApiRequestAsync sends the
 * request with Flurl. GetDataResponseFromApiRequest blocks on that request, parses the body,
 * optionally narrows it with a JSON path, then configures an IConverter from the request and fills
 * a schema-only clone. The response returned keeps both the raw body text and the filled table.
 */
using Flurl;
using Flurl.Http;
using Newtonsoft.Json.Linq;
using Dorlavex.SharedModels.CustomActions;
using Shared.Extensions;
using System;
using System.Data;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Dorlavex.Master.Helpers.HTTP
{
    public static class HttpHelper
    {
        /// <summary>
        /// Overload that uses a new default Converter for each call.
        /// </summary>
        public static ApiDataResponse GetDataResponseFromApiRequest(ApiDataRequest apiDataRequest, DataTable existingDataTable)
            => GetDataResponseFromApiRequest(apiDataRequest, new Converter(), existingDataTable);

        public static ApiDataResponse GetDataResponseFromApiRequest(
            ApiDataRequest apiDataRequest, IConverter converter, DataTable existingDataTable)
        {
            var apiDataResponse = new ApiDataResponse
            {
                ResponseBody = MakeApiRequestAsync(apiDataRequest).GetAwaiter().GetResult()
            };

            // A body whose first non-whitespace character is '[' is parsed as an array; anything
            // else is parsed as an object. So "  [{...}]" becomes a JArray, while a scalar or
            // malformed body throws from the parser.
            JToken body = Regex.Match(apiDataResponse.ResponseBody, @"^[\s]*\[").Success
                ? JArray.Parse(apiDataResponse.ResponseBody)
                : JObject.Parse(apiDataResponse.ResponseBody);

            if (apiDataRequest.PathToCollection != null)
            {
                // SelectToken takes a JSON path such as "data.items". A path with no match raises
                // a clear error instead of passing null on.
                body = body.SelectToken(apiDataRequest.PathToCollection);

                if (body == null)
                    throw new Exception($"No data found at path '{apiDataRequest.PathToCollection}'.");
            }

            // Only an array continues, whether it is the whole body or the token found at the
            // path. An object is rejected here.
            if (!(body is JArray bodyArray))
                throw new Exception((apiDataRequest.PathToCollection == null ? "The data found in the response is not valid."
                    : $"The data found at path {apiDataRequest.PathToCollection} is not valid.") + " Only array of objects is supported.");

            // The request's handling options are written onto the converter before Fill and stay
            // on that converter instance after the call.
            converter.ArrayValueHandling = apiDataRequest.ArrayValueHandling;
            converter.ArrayValueHandlingDelimiter = apiDataRequest.ArrayValueHandlingDelimiter;
            converter.ColumnNameDelimiter = apiDataRequest.ColumnNameDelimiter;
            converter.ObjectValueHandling = apiDataRequest.ObjectValueHandling;

            // Clone to get the schema but not the data.
            var dataTable = existingDataTable.Clone();

            converter.Fill(bodyArray, dataTable);

            apiDataResponse.DataTable = dataTable;

            return apiDataResponse;
        }

        public static DataTable GetDataTableFromApiRequest(ApiDataRequest apiDataRequest, DataTable existingDataTable)
          => GetDataResponseFromApiRequest(apiDataRequest, existingDataTable).DataTable;

        public static async Task<string> MakeApiRequestAsync(ApiDataRequest apiDataRequest)
        {
            // Converting the URL to a request object allows the basic auth, headers and timeout
            // below to be attached before sending.
            var flurlRequest = new Url(apiDataRequest.URL).ConfigureRequest(settings => { });

            if (apiDataRequest.AuthenticationMethod != null)
                flurlRequest.WithBasicAuth(apiDataRequest.AuthenticationMethod.Username, apiDataRequest.AuthenticationMethod.Password);

            flurlRequest.WithHeader("accept", "application/json");

            // A null Headers collection is treated as empty, so only the accept header is sent.
            foreach (var header in apiDataRequest.Headers.OrEmptyIfNull())
                flurlRequest.WithHeader(header.Name, header.Value);

            flurlRequest.WithTimeout(apiDataRequest.Timeout ?? TimeSpan.FromMinutes(5)); // 5 minutes is the default timeout

            return await flurlRequest.GetStringAsync();
        }
    }
}
