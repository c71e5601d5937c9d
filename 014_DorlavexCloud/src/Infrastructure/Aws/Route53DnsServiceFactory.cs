/*
 * Builds a Route53DnsService whose client acts through a configured IAM role. CreateAsync assumes
 * the role via STS under a session name tied to the current user, then makes a Route 53 client
 * from the temporary credentials. Each call assumes the role again, and the returned service stops
 * working once those credentials expire.
 */
using Dorlavex.Cloud.Contexts;
using Shared.App.Session;
using Amazon.Runtime;
using Amazon.Route53;
using Amazon.SecurityToken;
using Amazon.SecurityToken.Model;
using System.Linq;
using System.Threading.Tasks;

namespace Dorlavex.Cloud.Infrastructure.Aws
{
    public class Route53DnsServiceFactory : IDnsServiceFactory
    {
        public Route53DnsServiceFactory(IAmazonSecurityTokenService securityTokenService, ExternalConfiguration configuration, ILogContext logContext, IUsernameProvider usernameProvider)
        {
            Configuration = configuration;
            LogContext = logContext;
            SecurityTokenService = securityTokenService;
            UsernameProvider = usernameProvider;
        }

        private ILogContext LogContext { get; }
        private ExternalConfiguration Configuration { get; }
        private IAmazonSecurityTokenService SecurityTokenService { get; }
        private IUsernameProvider UsernameProvider { get; }

        public async Task<IDnsService> CreateAsync()
        {
            // The username is cut to 32 characters, so with the 'Console_' prefix the session name
            // is at most 40 characters, within the 64-character limit of STS.
            var username = string.Join("", UsernameProvider.Username.Take(32));

            var assumeRoleRequest = new AssumeRoleRequest()
            {
                RoleArn = Configuration.RoleArn,
                RoleSessionName = "Console_" + username
            };

            var assumeRoleResponse = await SecurityTokenService.AssumeRoleAsync(assumeRoleRequest);

            // With no configured region, the client falls back to the SDK's default region lookup.
            if (string.IsNullOrEmpty(Configuration.Region))
                return new Route53DnsService(new AmazonRoute53Client(assumeRoleResponse.Credentials), Configuration, LogContext);

            return new Route53DnsService(new AmazonRoute53Client(assumeRoleResponse.Credentials, Amazon.RegionEndpoint.GetBySystemName(Configuration.Region)), Configuration, LogContext);
        }
    }
}
