// Stand-in for MassTransit.IAmazonSqsHostConfigurator (MassTransit.AmazonSQS): credentials and client settings of the SQS host.
using Amazon.Runtime;
using Amazon.SQS;

namespace MassTransit
{
    public interface IAmazonSqsHostConfigurator
    {
        void AccessKey(string accessKey);

        void SecretKey(string secretKey);

        void Credentials(AWSCredentials credentials);

        void Config(AmazonSQSConfig config);
    }
}
