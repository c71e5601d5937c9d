
namespace Dorlavex.Master.AWS.Lambda
{
    /// <summary>
    /// Use to instantiate lambda facade with its necessary dependencies
    /// </summary>
    public class AWSLambdaFacadeFactory : IAWSLambdaFacadeFactory
    {
        public AWSLambdaFacadeFactory(IAmazonClientFactory clientFactory) => ClientFactory = clientFactory;

        private IAmazonClientFactory ClientFactory { get; }

        /// <summary>
        /// A new facade is created on each call, sharing the injected client factory.
        /// </summary>
        public IAWSLambdaFacade Get() => new AWSLambdaFacade(ClientFactory);
    }
}
