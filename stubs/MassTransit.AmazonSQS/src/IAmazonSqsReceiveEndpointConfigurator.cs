// Stand-in for MassTransit.IAmazonSqsReceiveEndpointConfigurator (MassTransit.AmazonSQS): an SQS receive endpoint.
namespace MassTransit
{
    public interface IAmazonSqsReceiveEndpointConfigurator : IReceiveEndpointConfigurator
    {
        /// <summary>
        /// Long-polling wait of each receive request, in seconds.
        /// </summary>
        int WaitTimeSeconds { set; }
    }
}
