/*
 * Calls Lambda functions synchronously: the payload object is serialized to compact camelCase
 * JSON, sent as a RequestResponse invoke, and the thread blocks until the response arrives. A
 * function error, a non-2xx status or any other failure becomes a LambdaInvocationException, so
 * callers catch one type. The generic overload reads the returned stream into a string and
 * deserializes it to the requested type. The Lambda client comes from the factory once and is
 * released on Dispose.
 */
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Nito.AsyncEx.Synchronous;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;

namespace Dorlavex.Master.AWS.Lambda
{
    public class AWSLambdaFacade : IAWSLambdaFacade, IDisposable
    {
        protected static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Used for all outgoing payloads: names become camelCase, enums are written by name,
        /// output is unindented; e.g. a property JobName holding enum value Active serializes as
        /// {"jobName":"Active"}.
        /// </summary>
        static readonly JsonSerializerSettings s_jsonSerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            },
            Formatting = Formatting.None,
            Converters = new List<JsonConverter>
            {
                new StringEnumConverter()
            }
        };

        private bool _disposedValue;

        public AWSLambdaFacade(IAmazonClientFactory clientFactory)
        {
            AmazonLambdaClient = clientFactory.GetLambda();
        }

        IAmazonLambda AmazonLambdaClient { get; }

        /// <summary>
        /// Uses Json.NET's default settings, not s_jsonSerializerSettings.
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public MemoryStream InvokeSynchronously(string functionName, object payload)
        {
            try
            {
                var payloadJson = SerializeObject(payload);

                // Info logs only the function name; the full payload appears only at Debug level.
                Logger.Info("Invoking Lambda function '{functionName}'.", functionName);
                Logger.Debug("Invoking Lambda function '{functionName}' with payload '{payloadJson}'.", functionName, payloadJson);

                var request = new InvokeRequest
                {
                    FunctionName = functionName,
                    InvocationType = InvocationType.RequestResponse,
                    Payload = payloadJson
                };

                var response = AmazonLambdaClient.InvokeAsync(request).WaitAndUnwrapException();

                var functionError = response.FunctionError;
                // An error raised inside the function comes back in FunctionError rather than as
                // an SDK exception, so it has to be checked explicitly.
                if (!string.IsNullOrWhiteSpace(functionError))
                {
                    throw new LambdaInvocationException($"Invoking Lambda function '{functionName}' returned error '{functionError}'.");
                }

                var statusCode = response.StatusCode;
                // Accepts only 200 through 299; e.g. 200 passes, 300 throws.
                if (statusCode < 200 || statusCode > 299)
                {
                    throw new LambdaInvocationException($"Invoking Lambda function '{functionName}' returned status code {statusCode}.");
                }

                return response.Payload;
            }
            catch (LambdaInvocationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new LambdaInvocationException($"Invoking Lambda function '{functionName}' failed.", ex);
            }
        }

        public T InvokeSynchronously<T>(string functionName, object payload)
        {
            string json;

            // Disposing the reader also disposes the response stream.
            using (var reader = new StreamReader(InvokeSynchronously(functionName, payload)))
            {
                json = reader.ReadToEnd();
            }

            Logger.Info("Lambda function '{functionName}' returned.", functionName);
            Logger.Debug("Lambda function '{functionName}' returned '{json}'.", functionName, json);

            // Json.NET exceptions from this step are not wrapped in LambdaInvocationException.
            return Deserialize<T>(json);
        }

        public static string SerializeObject(object obj)
        {
            return JsonConvert.SerializeObject(obj, s_jsonSerializerSettings);
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the client only when disposing is true; _disposedValue makes repeated calls
        /// no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    AmazonLambdaClient?.Dispose();
                }

                _disposedValue = true;
            }
        }
    }
}
