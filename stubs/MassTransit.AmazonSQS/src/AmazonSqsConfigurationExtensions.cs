// Stand-in for the MassTransit.AmazonSQS configuration extensions (UsingAmazonSqs, Host). Amazon SQS cannot be reached
// from here: choosing the SQS transport fails when the bus is configured, so the in-memory bus is the one that runs.
using System;

namespace MassTransit
{
    public static class AmazonSqsConfigurationExtensions
    {
        public static void UsingAmazonSqs(this IBusRegistrationConfigurator configurator,
            Action<IBusRegistrationContext, IAmazonSqsBusFactoryConfigurator> configure = null)
        {
            throw new NotSupportedException(
                "The Amazon SQS transport is not available in this build; enable the in-memory bus (massTransit inMemoryBusEnabled).");
        }

        public static void Host(this IAmazonSqsBusFactoryConfigurator configurator, Uri hostAddress,
            Action<IAmazonSqsHostConfigurator> configure)
        {
            throw new NotSupportedException("The Amazon SQS transport is not available in this build.");
        }

        public static void Host(this IAmazonSqsBusFactoryConfigurator configurator, string region,
            Action<IAmazonSqsHostConfigurator> configure)
        {
            throw new NotSupportedException("The Amazon SQS transport is not available in this build.");
        }
    }
}
