// Stand-in for Amazon.Lambda.IAmazonLambda (AWSSDK.Lambda): the call Dorlavex.Master makes.
using System;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Lambda.Model;

namespace Amazon.Lambda
{
    public interface IAmazonLambda : IDisposable
    {
        Task<InvokeResponse> InvokeAsync(InvokeRequest request, CancellationToken cancellationToken = default);
    }
}
