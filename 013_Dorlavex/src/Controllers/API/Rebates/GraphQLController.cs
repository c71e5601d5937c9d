/*
 * Serves the rebates GraphQL endpoint, which takes a POST body holding query text and optional
 * variables. When the injected client says so, the raw request is forwarded to another rebates web
 * service and its JSON reply is used. Otherwise the query runs locally against RebatesSchema, with
 * data loader and tracing listeners attached and unhandled resolver exceptions logged to both NLog
 * and the application error logger. Either way, the JSON string is returned as application/json
 * with status 200.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using GraphQL;
using GraphQL.DataLoader;
using GraphQL.NewtonsoftJson;
using NLog;
using Dorlavex.Rebates.API;
using S=Shared.Logging.Logger.ApplicationErrors;

namespace Dorlavex.Controllers.API.Rebates
{
    [RoutePrefix("rebates/api/graphql")]
    public class GraphQLController : BaseApiController
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly S.IApplicationErrorLogger _applicationErrorLogger;
        private readonly DataLoaderDocumentListener _dataLoaderDocumentListener;
        private readonly TracingActivityListener _tracingActivityListener;
        private readonly IDorlavexRebatesWebClient _dorlavexRebatesWebClient;
        private readonly RebatesSchema _schema;

        public GraphQLController(S.IApplicationErrorLogger applicationErrorLogger,
            DataLoaderDocumentListener dataLoaderDocumentListener, TracingActivityListener tracingActivityListener, IDorlavexRebatesWebClient dorlavexRebatesWebClient, RebatesSchema schema)
        {
            _applicationErrorLogger = applicationErrorLogger;
            _dataLoaderDocumentListener = dataLoaderDocumentListener;
            _tracingActivityListener = tracingActivityListener;
            _dorlavexRebatesWebClient = dorlavexRebatesWebClient;
            _schema = schema;
        }

        [HttpPost]
        public async Task<HttpResponseMessage> HandleQuery(QueryRequest queryRequest)
        {
            string json;
            // When proxying, the original Request is sent as it came, and the parsed queryRequest
            // is not used at all.
            if (_dorlavexRebatesWebClient.ShouldProxyToDorlavexRebatesWeb())
            {
                json = await _dorlavexRebatesWebClient.SendRequest(Request);
            }
            else
            {
                // This ExecuteAsync overload configures the execution options through the callback
                // and returns the serialized JSON result, with any GraphQL errors inside the body.
                json = await _schema.ExecuteAsync(options =>
                {
                    options.Query = queryRequest.Query;
                    var variables = queryRequest.Variables;

                    // Variables are converted into Inputs only when a non-empty object was sent.
                    // Otherwise options.Variables is left unset.
                    if (variables != null && variables.HasValues)
                    {
                        options.Variables = new GraphQLSerializer().ReadNode<Inputs>(variables);
                    }

                    // The delegate only logs the exception, wrapping it as the inner exception of
                    // one with a fixed message. It does not change the error that ends up in the
                    // result.
                    options.UnhandledExceptionDelegate = context =>
                    {
                        return Task.Run(() =>
                        {
                            var exception = context.Exception;
                            _logger.Error(exception);
                            _applicationErrorLogger.LogException(
                                new System.Exception("A processing error occurred in the Rebates GraphQL API",
                                    exception), "EXCEPTION");
                        });
                    };

                    // The data loader listener lets batched loaders dispatch their pending loads
                    // while the query executes.
                    options.Listeners.Add(_dataLoaderDocumentListener);
                    options.Listeners.Add(_tracingActivityListener);
                });
            }

            // The status is 200 even when the JSON body carries GraphQL errors.
            var response = Request.CreateResponse(HttpStatusCode.OK);
            response.Content = new StringContent(json, Encoding.UTF8, "application/json");

            return response;
        }
    }
}
