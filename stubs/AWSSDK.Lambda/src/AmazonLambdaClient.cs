// Stand-in for Amazon.Lambda.AmazonLambdaClient (AWSSDK.Lambda). AWS Lambda cannot be reached from here:
// every invocation fails with an AmazonServiceException, as the real client does when the service does not answer.
using System.Threading;
using System.Threading.Tasks;
using Amazon.Lambda.Model;
using Amazon.Runtime;

namespace Amazon.Lambda
{
    public class AmazonLambdaClient : IAmazonLambda
    {
        public AmazonLambdaClient()
        {
        }

        public AmazonLambdaClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        public Task<InvokeResponse> InvokeAsync(InvokeRequest request, CancellationToken cancellationToken = default)
        {
            var tcs = new TaskCompletionSource<InvokeResponse>();
            tcs.SetException(new AmazonServiceException($"AWS Lambda function '{request?.FunctionName}' is not reachable from this machine."));
            return tcs.Task;
        }

        public void Dispose()
        {
        }
    }
}
