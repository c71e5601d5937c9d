// Stand-in for MassTransit.IAmazonSqsBusFactoryConfigurator (MassTransit.AmazonSQS): the bus configurator handed to UsingAmazonSqs.
namespace MassTransit
{
    public interface IAmazonSqsBusFactoryConfigurator :
        IBusFactoryConfigurator<IAmazonSqsReceiveEndpointConfigurator>,
        IReceiveConfigurator<IAmazonSqsReceiveEndpointConfigurator>
    {
    }
}
